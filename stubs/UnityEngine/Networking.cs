// Stand-in for UnityEngine.WWW and UnityEngine.Networking.UnityWebRequest: real HTTP through HttpClient (polled, never blocking the frame), plain paths and file:// read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    // One transfer: an HTTP request on the thread pool, or a file read at once.
    internal sealed class Transfer
    {
        internal static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        Task<(long code, byte[] body, string error)> task;
        (long code, byte[] body, string error) result;
        bool fileDone;

        internal static bool IsHttp(string url)
        {
            return url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        internal Transfer(string url, string method, byte[] body, List<KeyValuePair<string, string>> headers)
        {
            if (!IsHttp(url)) { ReadFile(url); return; }
            task = Send(Rewrite(url), method, body, headers);
        }

        // The setting UNITY_URL_REWRITE "<from>=<to>" points a fixed address that the code names at this machine.
        static string Rewrite(string url)
        {
            string map = Environment.GetEnvironmentVariable("UNITY_URL_REWRITE");
            int eq = map == null ? -1 : map.IndexOf('=');
            return eq > 0 && url.StartsWith(map.Substring(0, eq), StringComparison.Ordinal) ? map.Substring(eq + 1) + url.Substring(eq) : url;
        }

        void ReadFile(string url)
        {
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(new Uri(url).LocalPath) : url;
            try { result = (200, File.ReadAllBytes(path), null); }
            catch (Exception e) { result = (0, new byte[0], "Couldn't open file " + path + ": " + e.Message); }
            fileDone = true;
        }

        static async Task<(long, byte[], string)> Send(string url, string method, byte[] body, List<KeyValuePair<string, string>> headers)
        {
            try
            {
                using (var req = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    string contentType = null;
                    foreach (var h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    if (body != null)
                    {
                        req.Content = new ByteArrayContent(body);
                        if (contentType != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    using (var resp = await client.SendAsync(req).ConfigureAwait(false))
                    {
                        var bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        return ((long)resp.StatusCode, bytes, null);
                    }
                }
            }
            catch (Exception e)
            {
                return (0, new byte[0], e.InnerException?.Message ?? e.Message);
            }
        }

        internal bool isDone
        {
            get
            {
                if (fileDone) return true;
                if (task == null || !task.IsCompleted) return false;
                result = task.Result;
                task = null;
                fileDone = true;
                return true;
            }
        }
        internal long code { get { return isDone ? result.code : 0; } }
        internal byte[] body { get { return isDone ? result.body : null; } }
        internal string error { get { return isDone ? result.error : null; } }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Transfer transfer;
        AssetBundle bundle;
        Texture2D tex;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var hs = new List<KeyValuePair<string, string>>();
            if (headers != null) hs.AddRange(headers);
            transfer = new Transfer(url, postData == null ? "GET" : "POST", postData, hs);
        }

        public bool isDone { get { return transfer.isDone; } }
        /// <summary>
        /// Progress jumps from 0 straight to 1 when the transfer finishes, unlike Unity's WWW,
        /// which reports fractional download progress.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get
            {
                if (!isDone) return null;
                if (transfer.error != null) return transfer.error;
                long c = transfer.code;
                return c >= 400 ? c + " " + ((System.Net.HttpStatusCode)c) : null;
            }
        }
        public byte[] bytes { get { return isDone ? transfer.body : new byte[0]; } }
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && isDone) bundle = AssetBundle.LoadFromMemory(transfer.body);
                return bundle;
            }
        }
        public Texture2D texture
        {
            get
            {
                if (tex == null && isDone) { tex = new Texture2D(2, 2); tex.LoadImage(transfer.body); }
                return tex;
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, where disposing stops a running
        /// download and frees the request.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) { return EscapeURL(s, System.Text.Encoding.UTF8); }
        public static string EscapeURL(string s, System.Text.Encoding e)
        {
            if (s == null) return null;
            return System.Web.HttpUtility.UrlEncode(s, e);
        }
        public static string UnEscapeURL(string s) { return UnEscapeURL(s, System.Text.Encoding.UTF8); }
        public static string UnEscapeURL(string s, System.Text.Encoding e)
        {
            if (s == null) return null;
            return System.Web.HttpUtility.UrlDecode(s, e);
        }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] received;
        public byte[] data { get { return received; } }
        public string text { get { return received == null ? null : System.Text.Encoding.UTF8.GetString(received); } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public override bool isDone { get { return request.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        Transfer transfer;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() }; }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public void SetRequestHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call reuses the first transfer and returns a fresh operation here, unlike
            // Unity, which throws an InvalidOperationException when a request is sent more than
            // once.
            if (transfer == null) transfer = new Transfer(url, method, uploadHandler?.payload, headers);
            return new UnityWebRequestAsyncOperation { request = this };
        }
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public bool isDone
        {
            get
            {
                if (transfer == null || !transfer.isDone) return false;
                if (downloadHandler != null && !downloadHandler.isDone)
                {
                    downloadHandler.received = transfer.body;
                    downloadHandler.isDone = true;
                }
                return true;
            }
        }
        public bool isError { get { return isDone && transfer.error != null; } }
        public long responseCode { get { return isDone ? transfer.code : 0; } }
        /// <summary>
        /// Reports 0 until the transfer finishes and then 1, unlike Unity, which reports fractional
        /// progress while data arrives.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1f : (transfer == null ? -1f : 0f); } }

        public void Dispose() { }
    }
}
