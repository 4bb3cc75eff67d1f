// Stand-in for the Unity engine (WWW, WWWForm, UnityEngine.Networking; real HTTP with HttpClient, finished on the main thread at the start of a frame).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, string value)> fields = new List<(string, string)>();

        public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(f.value))));
    }

    // The old one-object web request; yield it in a coroutine to wait for it.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Http.Result result = new Http.Result();
        Texture2D tex;
        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" }) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Http.Send(postData == null ? "GET" : "POST", url, postData, headers, 0, result);
        }
        public string url { get; }
        public bool isDone => result.done;
        public override bool keepWaiting => !result.done;
        public string error => !result.done ? null : result.networkError ?? (result.code >= 400 ? result.code + " " + result.reason : null);
        public byte[] bytes => result.body ?? new byte[0];
        public string text => result.done ? Encoding.UTF8.GetString(bytes) : "";
        public Texture2D texture { get { if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(bytes); } return tex; } }
        public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(bytes);
        public void Dispose() { }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
    }

    internal static class Http
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        internal class Result
        {
            public bool done;
            public long code;
            public string reason, networkError;
            public byte[] body;
            public event Action finished;
            internal void Finish() { done = true; finished?.Invoke(); }
        }

        // Runs the request on a background task; the result is handed over on the main thread by the next frame.
        internal static void Send(string method, string url, byte[] body, Dictionary<string, string> headers, int timeoutSeconds, Result into)
        {
            var req = new HttpRequestMessage(new HttpMethod(method), url);
            if (body != null) req.Content = new ByteArrayContent(body);
            foreach (var h in headers ?? new Dictionary<string, string>())
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { req.Content ??= new ByteArrayContent(new byte[0]); req.Content.Headers.Remove("Content-Type"); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            Task.Run(async () =>
            {
                long code = 0; string reason = null, err = null; byte[] data = null;
                try
                {
                    using var cts = timeoutSeconds > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)) : new CancellationTokenSource();
                    using var resp = await client.SendAsync(req, cts.Token);
                    code = (long)resp.StatusCode; reason = resp.ReasonPhrase;
                    data = await resp.Content.ReadAsByteArrayAsync(cts.Token);
                }
                catch (OperationCanceledException) { err = "Request timeout"; }
                catch (HttpRequestException e) { err = e.InnerException is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : e.Message; }
                catch (Exception e) { err = e.Message; }
                Engine.Post(() =>
                {
                    into.code = code; into.reason = reason; into.networkError = err; into.body = data ?? new byte[0];
                    into.Finish();
                });
            });
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        public bool isDone { get; internal set; }
        public byte[] data => bytes;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public class UploadHandler : IDisposable
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { bytes = data; } }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        readonly Http.Result res = new Http.Result();
        bool sent;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone => res.done;
        public long responseCode => res.code;
        public Result result => !res.done ? Result.InProgress : res.networkError != null ? Result.ConnectionError : res.code >= 400 ? Result.ProtocolError : Result.Success;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public string error => result == Result.ConnectionError ? res.networkError : result == Result.ProtocolError ? "HTTP/1.1 " + res.code + " " + res.reason : null;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            var r = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data));
            foreach (var h in form.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")));
            r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return r;
        }

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be changed");
            sent = true;
            res.finished += () =>
            {
                if (downloadHandler != null) { downloadHandler.bytes = res.body; downloadHandler.isDone = true; }
                op.Finish();
            };
            Http.Send(method, url, uploadHandler?.bytes, requestHeaders, timeout, res);
            return op;
        }
        /// <summary>
        /// Does nothing, so the request keeps running and both handlers are left alone, whereas
        /// Unity's Dispose frees the request's resources and by default also disposes its download
        /// and upload handlers.
        /// </summary>
        public void Dispose() { }
    }
}
