// Stand-in for UnityEngine.Networking (UnityWebRequest and its download handlers): real HTTP through HttpClient and file:// reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request here gives up after 15 seconds, and nothing can change that; Unity's
        /// UnityWebRequest has no timeout by default, because its timeout property starts at 0.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly string method;
        HttpContent form;
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) =>
            new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), form = new FormUrlEncodedContent(formFields) };
        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this, done = false };
            Task.Run(async () =>
            {
                try
                {
                    byte[] body;
                    if (url.StartsWith("file://"))
                        body = File.ReadAllBytes(url.Substring("file://".Length));
                    else
                    {
                        var request = new HttpRequestMessage(new HttpMethod(method), url) { Content = form };
                        foreach (var h in headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        using (var response = await http.SendAsync(request))
                        {
                            body = await response.Content.ReadAsByteArrayAsync();
                            if ((int)response.StatusCode >= 400)
                            {
                                isHttpError = true;
                                error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                            }
                        }
                    }
                    downloadHandler?.Receive(body);
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = "Cannot connect to destination host (" + e.Message + ")";
                }
                op.done = true;
            });
            return op;
        }
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { public UnityWebRequest webRequest { get; internal set; } }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] bytes) => data = bytes;
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
        internal override void Receive(byte[] bytes) => File.WriteAllBytes(path, bytes);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// The image is never decoded; the texture only keeps the raw downloaded bytes and the URL
        /// as its name, whereas Unity's GetContent decodes the data into a Texture2D with real
        /// pixels and size.
        /// </summary>
        public static Texture2D GetContent(UnityWebRequest www) => new Texture2D { name = www.url, bytes = www.downloadHandler.data };
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }
}
