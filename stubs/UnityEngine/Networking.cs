// Stand-ins for WWW, WWWForm and UnityEngine.Networking.UnityWebRequest: real HTTP. The setting
// GAME_SERVER_BASE (an environment variable, e.g. http://127.0.0.1:8765) rewrites every request's scheme and
// host to that base on this machine, where the stand-in server (stubs/Server) answers; unset, no connection is
// made and every request fails, so the code takes its error branch. A request completes when it is made, so
// its answer is there on the next frame of the simulated clock.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        /// <summary>
        /// The encoding argument is ignored in this stub, so the value always goes out as UTF-8;
        /// Unity encodes the value with the given encoding.
        /// </summary>
        public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] body;
        Texture2D tex;
        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Networking.WebRequests.Send(url, form == null ? "GET" : "POST", form == null ? null : Networking.WebRequests.Encode(form.fields), null, out body, out string err, out long code);
            error = err;
        }
        public string url { get; private set; }
        public string error { get; private set; }
        public override bool keepWaiting { get { return false; } }
        public byte[] bytes { get { return body ?? new byte[0]; } }
        public string text { get { return body == null ? "" : Encoding.UTF8.GetString(body); } }
        public Texture2D texture
        {
            get
            {
                if (tex == null) { tex = new Texture2D(8, 8); tex.LoadImage(bytes); }
                return tex;
            }
        }
        /// <summary>
        /// Disposing does nothing in this stub; in Unity it releases the resources the request
        /// holds.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public static class WebRequests
    {
        public const string BaseSetting = "GAME_SERVER_BASE";
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        internal static string Encode(List<KeyValuePair<string, string>> fields)
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, string> f in fields) parts.Add(Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value));
            return string.Join("&", parts);
        }

        // The request's path and query on the configured base, or null when no base is set.
        internal static string Redirect(string url)
        {
            string baseUrl = Environment.GetEnvironmentVariable(BaseSetting);
            if (string.IsNullOrEmpty(baseUrl) || !Uri.TryCreate(url, UriKind.Absolute, out Uri u)) return null;
            return baseUrl.TrimEnd('/') + u.PathAndQuery;
        }

        internal static void Send(string url, string method, string formBody, Dictionary<string, string> headers, out byte[] body, out string error, out long code)
        {
            body = null; code = 0;
            string target = Redirect(url);
            if (target == null) { error = "Cannot resolve destination host"; return; }
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), target);
                if (formBody != null) msg.Content = new StringContent(formBody, Encoding.UTF8, "application/x-www-form-urlencoded");
                if (headers != null) foreach (KeyValuePair<string, string> h in headers) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                HttpResponseMessage resp = client.Send(msg);
                code = (long)resp.StatusCode;
                body = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                error = resp.IsSuccessStatusCode ? null : code + " " + resp.ReasonPhrase;
            }
            catch (Exception e) { error = e.Message; }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly string url, method;
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public string error { get; private set; }
        public void SetRequestHeader(string name, string value) { headers[name] = value; }
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            WebRequests.Send(url, method, null, headers, out byte[] body, out string err, out long code);
            error = err;
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            op.Complete();
            return op;
        }
    }
}
