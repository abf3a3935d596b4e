// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: only the header settings the code compiles against; it is never sent.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; } = true;

        public void SetRequestHeader(string name, string value)
        {
        }
    }
}
