// Stand-in for the Unity engine's web requests (UnityEngine.WWW, WWWForm): http(s) addresses get a
// real HTTP request (GET, or POST with a form), file addresses read the file; a coroutine that
// yields the request goes on the next frame with the answer in hand.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        /// <summary>The fields url-encoded as name=value pairs joined by &amp;.</summary>
        public byte[] data
        {
            get
            {
                StringBuilder b = new StringBuilder();
                foreach (KeyValuePair<string, string> kv in _fields)
                {
                    if (b.Length > 0) b.Append('&');
                    b.Append(WWW.EscapeURL(kv.Key)).Append('=').Append(WWW.EscapeURL(kv.Value));
                }
                return Encoding.UTF8.GetBytes(b.ToString());
            }
        }
    }

    public sealed class WWW : IDisposable
    {
        /// <summary>
        /// Requests in this stub give up after 30 seconds, and the failure message lands in error.
        /// Unity's WWW sets no timeout of its own.
        /// </summary>
        static readonly HttpClient _http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task _task;
        readonly string _url;
        byte[] _bytes = new byte[0];
        string _error;
        AssetBundle _bundle;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _url = url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { _error = "Malformed URL: " + url; _task = Task.CompletedTask; return; }
            if (uri.Scheme == "file")
            {
                try { _bytes = File.ReadAllBytes(uri.LocalPath); }
                catch (Exception e) { _error = "Couldn't open file " + uri.LocalPath + ": " + e.Message; }
                _task = Task.CompletedTask;
                return;
            }
            if (uri.Scheme != "http" && uri.Scheme != "https") { _error = "Unsupported URL: " + url; _task = Task.CompletedTask; return; }
            HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
            if (postData != null)
            {
                req.Content = new ByteArrayContent(postData);
                string type;
                if (headers != null && headers.TryGetValue("Content-Type", out type)) req.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            if (headers != null)
                foreach (KeyValuePair<string, string> h in headers)
                    if (h.Key != "Content-Type") req.Headers.TryAddWithoutValidation(h.Key, h.Value);
            _task = Send(req);
        }

        async Task Send(HttpRequestMessage req)
        {
            try
            {
                using (HttpResponseMessage res = await _http.SendAsync(req).ConfigureAwait(false))
                {
                    byte[] body = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!res.IsSuccessStatusCode) _error = (int)res.StatusCode + " " + res.ReasonPhrase;
                    _bytes = body;
                }
            }
            catch (Exception e) { _error = (e.InnerException ?? e).Message; }
        }

        /// <summary>Waits (up to the time given) for the answer; true once it is in.</summary>
        internal bool WaitDone(int milliseconds)
        {
            try { _task.Wait(milliseconds); } catch (AggregateException) { }
            return _task.IsCompleted;
        }

        public bool isDone { get { return _task.IsCompleted; } }
        /// <summary>
        /// Progress only ever jumps from 0 to 1 here, whereas Unity's WWW reports fractional
        /// progress while a download runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>Null while loading and after success; the failure otherwise.</summary>
        public string error { get { return _task.IsCompleted ? _error : null; } }
        public byte[] bytes { get { Done(); return _bytes; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        /// <summary>A bundle named after the address's file name (see AssetBundle).</summary>
        public AssetBundle assetBundle
        {
            get
            {
                // This stub builds the bundle from the address's file name alone and never reads
                // the downloaded bytes, whereas Unity loads the bundle from the data it received.
                if (_bundle == null && error == null)
                {
                    string path = _url.Split('?')[0];
                    string file = path.Substring(path.LastIndexOf('/') + 1);
                    _bundle = new AssetBundle(Path.GetFileNameWithoutExtension(file));
                }
                return _bundle;
            }
        }

        void Done() { if (!_task.IsCompleted) throw new UnityException("WWW is not finished downloading yet"); }

        /// <summary>
        /// Disposing does nothing in this stub, so a pending request runs on, whereas Unity's WWW
        /// aborts the request and frees it.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s ?? ""); }
    }
}
