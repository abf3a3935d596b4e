// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: only the header settings the code compiles against; it is never sent.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        internal readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();

        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; set; }
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; } = true;

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;
    }
}
