// Stand-in for Unity's UnityEngine.Networking (UnityWebRequest, DownloadHandler, IMultipartFormSection) and WWW / WWWForm:
// real HTTP through one shared HttpClient on a Task; the game sees the answer when it polls isDone on the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone { get { bool d = webRequest.isDone; if (d) Finish(); return d; } }
        public override float progress => webRequest.isDone ? 1f : 0f;
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly object gate = new object();
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders;
        CancellationTokenSource cancel;
        volatile bool done;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method) { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }
        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds; 0 waits for ever.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => done;
        public bool isNetworkError { get; private set; }
        /// <summary>Unity 2017's name for isNetworkError.</summary>
        public bool isError => isNetworkError;
        /// <summary>
        /// This stays 0 until the request is done and then becomes 1. Unity's value rises in
        /// between as the body arrives.
        /// </summary>
        public float downloadProgress => done ? 1f : 0f;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var up = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }

        /// <summary>
        /// Headers can still be changed after sending and only affect the next send. Unity throws
        /// InvalidOperationException once the request has been sent.
        /// </summary>
        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public Dictionary<string, string> GetResponseHeaders() => done && responseHeaders != null ? new Dictionary<string, string>(responseHeaders) : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            CancellationTokenSource cts;
            // A second send cancels the earlier run and starts the request over. Unity throws
            // InvalidOperationException for a request that was already sent.
            lock (gate) { cancel?.Cancel(); cts = cancel = new CancellationTokenSource(); }
            done = false; error = null; responseCode = 0; isNetworkError = false; responseHeaders = null;
            if (downloadHandler != null) { downloadHandler.m_Data = null; downloadHandler.isDone = false; }
            if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            _ = Task.Run(() => Run(cts));
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }
        /// <summary>Unity 5/2017's name for SendWebRequest.</summary>
        public AsyncOperation Send() => SendWebRequest();

        async Task Run(CancellationTokenSource cts)
        {
            long code = 0; string err = null; byte[] data = null; bool netErr = false;
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                using var msg = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler?.data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    if (uploadHandler.contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in requestHeaders)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var resp = await client.SendAsync(msg, cts.Token).ConfigureAwait(false);
                data = await resp.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
                code = (long)resp.StatusCode;
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                if (code >= 400) err = $"HTTP/1.1 {code} {resp.ReasonPhrase}";
            }
            catch (OperationCanceledException) { netErr = true; code = 0; data = null; err = cts == cancel ? "Request timeout" : "Request aborted"; }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is UriFormatException || e is InvalidOperationException || e is NotSupportedException)
            { netErr = true; code = 0; data = null; err = "Cannot connect to destination host"; }
            lock (gate)
            {
                if (cts != cancel) return;   // a later Send or Abort replaced this one
                responseCode = code; error = err; isNetworkError = netErr; responseHeaders = headers;
                if (downloadHandler != null) { downloadHandler.m_Data = data ?? new byte[0]; downloadHandler.isDone = true; }
                done = true;
            }
        }

        public void Abort()
        {
            lock (gate)
            {
                if (done || cancel == null) return;
                var cts = cancel; cancel = null; cts.Cancel();
                responseCode = 0; error = "Request aborted"; isNetworkError = true; done = true;
            }
        }

        public void Dispose()
        {
            cancel?.Cancel(); cancel = null;
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }

        public static string EscapeURL(string s) => WWW.EscapeURL(s);
        public static string UnEscapeURL(string s) => WWW.UnEscapeURL(s);
    }
}

namespace UnityEngine
{
    /// <summary>Fields for a POST: url-encoded, or multipart once a binary part is added.</summary>
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");
        bool multipart;

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            multipart = true;
            fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                if (!multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.data)))));
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"");
                    W(f.fileName != null ? "; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n" : "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length); W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>The old download object: a UnityWebRequest underneath; a coroutine may yield it until isDone.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;
        Texture2D m_Texture;
        public WWW(string url) { request = UnityWebRequest.Get(url); request.SendWebRequest(); }
        public WWW(string url, WWWForm form) { request = UnityWebRequest.Post(url, form); request.SendWebRequest(); }
        public override bool keepWaiting => !request.isDone;
        public bool isDone => request.isDone;
        public string error => !request.isDone ? null : request.isNetworkError ? request.error : request.responseCode >= 400 ? request.error.Substring("HTTP/1.1 ".Length) : null;
        public byte[] bytes => request.isDone ? request.downloadHandler.data ?? new byte[0] : new byte[0];
        public string text => request.isDone ? request.downloadHandler.text ?? "" : "";
        public Texture2D texture { get { if (m_Texture == null) { m_Texture = new Texture2D(2, 2); m_Texture.LoadImage(bytes); } return m_Texture; } }
        public void Dispose() => request.Dispose();

        /// <summary>Unity's WWW escaping: UTF-8, %XX for reserved bytes, '+' for a space.</summary>
        public static string EscapeURL(string s)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if (c == ' ') sb.Append('+');
                else if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.*".IndexOf(c) >= 0) sb.Append(c);
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
    }
}
