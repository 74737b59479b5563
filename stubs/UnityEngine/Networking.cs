// Stand-in for the UnityEngine engine's web requests (WWW, WWWForm, UnityWebRequest; not the engine itself): real HTTP through one shared HttpClient, run as tasks so the frame loop never waits.
// When SERVED_FILES_PATH names a folder, that folder stands in for the game's servers: a request to https://HOST/PATH?QUERY is answered with the text of the file HOST/PATH under it, or with 404 if there is none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public static partial class Http
    {
        // Each request sent, as "METHOD url" and its form fields; printed too, and cleared on EngineLoop.Reset.
        public static readonly List<string> Sent = new List<string>();
        static Http() { EngineLoop.OnReset += Sent.Clear; }
        /// <summary>
        /// Every request here times out after 10 seconds, while Unity's UnityWebRequest has no
        /// timeout by default.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All }) { Timeout = TimeSpan.FromSeconds(10) };

        // Runs the request; done(body, error) is called on a worker thread when it ends.
        internal static void Send(string method, string url, HttpContent content, IEnumerable<KeyValuePair<string, string>> headers, Action<string, string> done)
        {
            Sent.Add(method + " " + url + (content is FormUrlEncodedContent ? " " + content.ReadAsStringAsync().Result : ""));
            Console.WriteLine("HTTP " + Sent[Sent.Count - 1]);
            string served = Environment.GetEnvironmentVariable("SERVED_FILES_PATH");
            Task.Run(async () =>
            {
                string body = "", error = null;
                if (Directory.Exists(served))
                {
                    var uri = new Uri(url);
                    string file = Path.Combine(served, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
                    if (File.Exists(file)) body = File.ReadAllText(file);
                    else error = "HTTP/1.1 404 Not Found";
                }
                else try
                {
                    using (var msg = new HttpRequestMessage(new HttpMethod(method), url) { Content = content })
                    {
                        if (headers != null)
                            foreach (KeyValuePair<string, string> h in headers)
                                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        using (HttpResponseMessage resp = await client.SendAsync(msg))
                        {
                            body = await resp.Content.ReadAsStringAsync();
                            if (!resp.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                        }
                    }
                }
                catch (TaskCanceledException) { error = "Request timeout"; }
                catch (Exception e) { error = "Cannot connect to destination host: " + e.Message; }
                // The callback runs on a worker thread, so isDone, text and error can change in
                // the middle of a frame, while Unity updates them on the main thread.
                done(body, error);
            });
        }
    }

    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool done;
        public string url { get; }
        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone => done;
        public override bool keepWaiting => !done;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, null, postData, headers) { }

        WWW(string url, WWWForm form, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpContent content = form != null ? new FormUrlEncodedContent(form.fields) : postData != null ? new ByteArrayContent(postData) : null;
            Http.Send(content == null ? "GET" : "POST", url, content, headers, (body, err) => { text = body; error = err; done = true; });
        }

        /// <summary>
        /// Empty here, so a request still running goes on, unlike Unity, whose Dispose aborts it.
        /// </summary>
        public void Dispose() { }
    }

}

namespace UnityEngine.Networking
{
    public partial class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public partial class UnityWebRequest : IDisposable
    {
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        readonly HttpContent content;
        UnityWebRequestAsyncOperation operation;
        public string url { get; }
        public string method { get; }
        /// <summary>
        /// Both chunkedTransfer and useHttpContinue are only stored and never reach the request
        /// that is sent, unlike Unity, which applies them.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; } = true;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        public bool isDone => operation != null && operation.isDone;

        UnityWebRequest(string url, string method, HttpContent content)
        {
            this.url = url;
            this.method = method;
            this.content = content;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null);
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST", new FormUrlEncodedContent(formData.fields));

        public void SetRequestHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the same operation here, while Unity throws
            // InvalidOperationException for a request that was already sent.
            if (operation != null) return operation;
            operation = new UnityWebRequestAsyncOperation();
            Http.Send(method, url, content, headers, (body, err) =>
            {
                downloadHandler.text = body;
                error = err;
                operation.done = true;
            });
            return operation;
        }

        /// <summary>
        /// Empty here as well, unlike Unity, where Dispose aborts an unfinished request and frees
        /// it.
        /// </summary>
        public void Dispose() { }
    }
}
