// Stand-in for the Unity engine's WWW and WWWForm (UnityEngine): real HTTP. The setting GAME_SERVER (e.g.
// http://127.0.0.1:5080) replaces the scheme and host of every URL, so each call reaches the stand-in server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class Http
    {
        internal static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        internal static string Redirect(string url)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                return url;
            return server.TrimEnd('/') + uri.PathAndQuery;
        }

        internal class Response
        {
            internal long code;
            internal byte[] body = new byte[0];
            internal string error;
            internal Dictionary<string, string> headers = new Dictionary<string, string>();
        }

        internal static async Task<Response> Send(HttpMethod method, string url, HttpContent content, Dictionary<string, string> headers)
        {
            var response = new Response();
            try
            {
                var request = new HttpRequestMessage(method, Redirect(url)) { Content = content };
                if (headers != null)
                {
                    foreach (var pair in headers.Where(h => !h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                        request.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                }
                using (HttpResponseMessage reply = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    response.code = (long)reply.StatusCode;
                    response.body = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    foreach (var h in reply.Headers.Concat(reply.Content.Headers))
                        response.headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    if (!reply.IsSuccessStatusCode)
                        response.error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                response.error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
            return response;
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(Encoded()); } }

        internal string Encoded()
        {
            return string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
        }

        internal HttpContent Content() { return new FormUrlEncodedContent(fields); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Task<Http.Response> request;

        public WWW(string url)
        {
            this.url = url;
            request = Http.Send(HttpMethod.Get, url, null, null);
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            request = Http.Send(HttpMethod.Post, url, form.Content(), null);
        }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpContent content = postData == null ? null : new ByteArrayContent(postData);
            if (content != null)
                content.Headers.TryAddWithoutValidation("Content-Type", headers != null && headers.ContainsKey("Content-Type") ? headers["Content-Type"] : "application/x-www-form-urlencoded");
            request = Http.Send(postData == null ? HttpMethod.Get : HttpMethod.Post, url, content, headers);
        }

        public string url { get; private set; }

        public bool isDone { get { return request.IsCompleted; } }

        /// <summary>
        /// Progress jumps from 0 to 1 when the request task completes, whereas Unity's WWW reports
        /// fractional download progress in between.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }

        public override bool keepWaiting { get { return !isDone; } }

        private Http.Response Result { get { return isDone ? request.Result : null; } }

        public byte[] bytes { get { return Result?.body ?? new byte[0]; } }

        public string text { get { return Result == null ? string.Empty : Encoding.UTF8.GetString(Result.body); } }

        public string error { get { return Result?.error; } }

        /// <summary>
        /// Each call gives a new blank 8x8 texture and ignores the downloaded bytes, whereas Unity
        /// decodes the response body as a PNG or JPG image.
        /// </summary>
        public Texture2D texture { get { return new Texture2D(8, 8); } }

        public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }

        /// <summary>
        /// This does nothing here, so a request in flight runs on; in Unity, Dispose aborts a
        /// running download and releases its native resources.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] body = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(body); } }

        public byte[] data { get { return body; } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private readonly HttpMethod httpMethod;
        private readonly HttpContent content;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
            httpMethod = new HttpMethod(method);
            downloadHandler = new DownloadHandler();
        }

        private UnityWebRequest(string url, HttpMethod method, HttpContent content) : this(url, method.Method)
        {
            this.content = content;
        }

        public string url { get; set; }

        public string method { get; set; }

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public bool isDone { get; private set; }

        public Result result { get; private set; }

        public DownloadHandler downloadHandler { get; set; }

        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, HttpMethod.Delete, null); }

        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(uri, HttpMethod.Post, formData.Content()); }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            return new UnityWebRequest(uri, HttpMethod.Post, new FormUrlEncodedContent(formFields));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Http.Send(httpMethod, url, content, null).ContinueWith(task =>
            {
                Http.Response response = task.Result;
                responseCode = response.code;
                error = response.error;
                downloadHandler.body = response.body;
                result = response.code == 0 ? Result.ConnectionError : response.error != null ? Result.ProtocolError : Result.Success;
                isDone = true;
                operation.Complete();
            });
            return operation;
        }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        /// <summary>
        /// This is empty in this stub, so the send task still completes and fills in the fields;
        /// Unity's Dispose aborts the request and frees its handlers.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform { }
}
