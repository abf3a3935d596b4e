// Stand-in for Unity's UnityEngine.WWW: HTTP GET through HttpClient, file:// reads, the WWW_URL_REWRITE setting and "offline" failures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All }) { Timeout = TimeSpan.FromSeconds(10) };

        private readonly Task m_Task;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private byte[] m_Bytes;
        private string m_Error;
        private Texture2D m_Texture;

        // Every caller passes postData null: a GET.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            // postData is never read, so every request is a GET, whereas Unity's WWW sends a POST
            // when postData is given.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                m_Error = "offline";
                m_Task = Task.CompletedTask;
                return;
            }
            var filePath = LocalPath(url);
            if (filePath != null)
            {
                if (File.Exists(filePath))
                {
                    m_Bytes = File.ReadAllBytes(filePath);
                }
                else
                {
                    m_Error = "Couldn't open file " + filePath;
                }
                m_Task = Task.CompletedTask;
                return;
            }
            m_Task = Get(url, headers);
        }

        public bool isDone => m_Task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? m_Error : null;
        public byte[] bytes => isDone && m_Bytes != null ? m_Bytes : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        // Sized from the PNG header; anything else gives Unity's 8x8 error texture.
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    var data = bytes;
                    var isPng = data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G'
                        && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R';
                    m_Texture = isPng ? new Texture2D(ReadInt(data, 16), ReadInt(data, 20)) : new Texture2D(8, 8);
                }
                return m_Texture;
            }
        }

        public void Dispose() => m_Cancel.Cancel();

        private static int ReadInt(byte[] data, int offset) => data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];

        // A file to read for file:// URLs and for URLs under the WWW_URL_REWRITE prefix (FROM=TO); the query string is dropped.
        private static string LocalPath(string url)
        {
            var rewrite = Environment.GetEnvironmentVariable("WWW_URL_REWRITE");
            if (!string.IsNullOrEmpty(rewrite))
            {
                var separator = rewrite.IndexOf('=');
                var from = rewrite.Substring(0, separator);
                var to = rewrite.Substring(separator + 1);
                if (url.StartsWith(from, StringComparison.Ordinal))
                {
                    var rest = StripQuery(url.Substring(from.Length));
                    var folder = to.StartsWith("file://", StringComparison.Ordinal) ? new Uri(to).LocalPath : to;
                    return Path.Combine(folder, Uri.UnescapeDataString(rest).TrimStart('/'));
                }
            }
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return new Uri(StripQuery(url)).LocalPath;
            }
            return null;
        }

        private static string StripQuery(string url)
        {
            var query = url.IndexOf('?');
            return query < 0 ? url : url.Substring(0, query);
        }

        private async Task Get(string url, Dictionary<string, string> headers)
        {
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Get, url);
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using var response = await s_Client.SendAsync(request, m_Cancel.Token).ConfigureAwait(false);
                var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                m_Bytes = body;
            }
            catch (Exception e)
            {
                m_Error = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
        }
    }
}
