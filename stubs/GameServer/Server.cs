// Stands in for the game's server: answers each request with a JSON file from a data folder, chosen by its path and its query or form values, and records the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>One request as the server received it. A field sent several times holds its values joined by ','.</summary>
    public sealed record Request(string Method, string Path, IReadOnlyDictionary<string, string> Query,
        IReadOnlyDictionary<string, string> Form, IReadOnlyDictionary<string, string> Headers, int Status)
    {
        public override string ToString() =>
            $"{Method} {Path} -> {Status}" +
            (Query.Count > 0 ? " query{" + string.Join(", ", Query.Select(p => p.Key + "=" + p.Value)) + "}" : "") +
            (Form.Count > 0 ? " form{" + string.Join(", ", Form.Select(p => p.Key + "=" + p.Value)) + "}" : "");
    }

    /// <summary>
    /// Listens on 127.0.0.1. GET /a/b?... answers &lt;data&gt;/a/b.json; another method looks for
    /// &lt;data&gt;/METHOD/a/b.json first, then &lt;data&gt;/a/b.json. Next to each, a file a/b@field=value.json answers first when
    /// the request's query or form has that field with that value (one of its values, for a field sent several times), and
    /// a/b@field.json when it has that field at all (e.g. POST/1/planning/add/101@takeOffTime[].json); the first such file by name
    /// wins, else a/b.json. No file: 404. A first line "HTTP 202" sets the status. "{server}" in a served file becomes
    /// <see cref="Address"/> (host:port, as the game's "gameServer" field holds it; write "http://{server}" for a URL).
    /// Files are read on each request, so a test may change them while the game runs.
    /// </summary>
    public sealed class Server : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly List<Request> _requests = new List<Request>();
        readonly string[] _data;

        public int Port { get; }
        public string Address => "127.0.0.1:" + Port;
        public string BaseAddress => "http://" + Address;
        /// <summary>When set, each request is written there as one line.</summary>
        public TextWriter? Log { get; set; }

        public Server(string dataFolder, int port = 0)
        {
            // several folders, separated as in PATH: the first that holds a file answers (a test's data over the shared start data)
            _data = dataFolder.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries).Select(Path.GetFullPath).ToArray();
            Port = port != 0 ? port : FreePort();
            _listener.Prefixes.Add(BaseAddress + "/");
            _listener.Start();
            Task.Run(Loop);
        }

        /// <summary>Every request so far, oldest first (a copy).</summary>
        public IReadOnlyList<Request> Requests { get { lock (_requests) return _requests.ToArray(); } }

        public void ClearRequests() { lock (_requests) _requests.Clear(); }

        public void Dispose() { try { _listener.Close(); } catch (ObjectDisposedException) { } }

        /// <summary>stubs/GameServer/data, found from the current folder or the program's folder upwards.</summary>
        public static string? FindDefaultData()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "stubs", "GameServer", "data");
                    if (Directory.Exists(candidate)) return candidate;
                }
            return null;
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var req = context.Request;
            string method = req.HttpMethod.ToUpperInvariant();
            string path = Uri.UnescapeDataString(req.Url!.AbsolutePath);
            byte[] body;
            using (var buffer = new MemoryStream()) { req.InputStream.CopyTo(buffer); body = buffer.ToArray(); }
            var headers = req.Headers.AllKeys.Where(k => k != null).ToDictionary(k => k!, k => req.Headers[k] ?? "");

            var query = ParseUrlEncoded(req.Url.Query.TrimStart('?'));
            var form = ParseForm(req.ContentType, body);
            string? file = FindFile(method, path, query.Concat(form).ToList());
            int status = file != null ? 200 : 404;
            string text = file != null ? File.ReadAllText(file).Replace("{server}", Address) : "";
            if (text.StartsWith("HTTP "))   // a first line "HTTP 202" answers that status with the rest of the file
            {
                int eol = text.IndexOf('\n');
                status = int.Parse(text.Substring(5, (eol < 0 ? text.Length : eol) - 5).Trim());
                text = eol < 0 ? "" : text.Substring(eol + 1);
            }
            var record = new Request(method, path, Joined(query), Joined(form), headers, status);
            lock (_requests) { _requests.Add(record); Log?.WriteLine(record); }

            var res = context.Response;
            try
            {
                res.StatusCode = status;
                res.ContentType = "application/json; charset=utf-8";
                byte[] output = file != null
                    ? Encoding.UTF8.GetBytes(text)
                    : Encoding.UTF8.GetBytes("{\"status\":0,\"message\":\"no data for " + method + " " + path + "\"}");
                res.ContentLength64 = output.Length;
                res.OutputStream.Write(output, 0, output.Length);
                res.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException) { }
        }

        string? FindFile(string method, string path, List<KeyValuePair<string, string>> fields)
        {
            string relative = path.Trim('/');
            if (relative.Length == 0) return null;
            var candidates = method == "GET" ? new[] { relative } : new[] { method + "/" + relative, relative };
            foreach (var data in _data)
                foreach (var candidate in candidates)
                {
                    string full = Path.GetFullPath(Path.Combine(data, candidate + ".json"));
                    if (!full.StartsWith(data + Path.DirectorySeparatorChar, StringComparison.Ordinal)) continue;
                    string folder = Path.GetDirectoryName(full)!, leaf = Path.GetFileNameWithoutExtension(full) + "@";
                    if (Directory.Exists(folder))
                        foreach (string variant in Directory.GetFiles(folder, leaf + "*.json").OrderBy(f => f, StringComparer.Ordinal))
                        {
                            string[] test = Path.GetFileNameWithoutExtension(variant).Substring(leaf.Length).Split('=', 2);   // field, or field=value
                            if (fields.Any(f => f.Key == test[0] && (test.Length == 1 || f.Value == test[1]))) return variant;
                        }
                    if (File.Exists(full)) return full;
                }
            return null;
        }

        static IReadOnlyDictionary<string, string> Joined(List<KeyValuePair<string, string>> fields) =>
            fields.GroupBy(f => f.Key).ToDictionary(g => g.Key, g => string.Join(",", g.Select(f => f.Value)));

        static List<KeyValuePair<string, string>> ParseUrlEncoded(string text)
        {
            var fields = new List<KeyValuePair<string, string>>();
            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq), value = eq < 0 ? "" : pair.Substring(eq + 1);
                fields.Add(new KeyValuePair<string, string>(Unescape(key), Unescape(value)));
            }
            return fields;
        }

        static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        static List<KeyValuePair<string, string>> ParseForm(string? contentType, byte[] body)
        {
            if (body.Length == 0 || contentType == null) return new List<KeyValuePair<string, string>>();
            if (contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                return ParseUrlEncoded(Encoding.UTF8.GetString(body));
            if (!contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                return new List<KeyValuePair<string, string>>();

            var fields = new List<KeyValuePair<string, string>>();
            string boundary = contentType.Split(';').Select(p => p.Trim())
                .FirstOrDefault(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))?.Substring(9).Trim('"') ?? "";
            if (boundary.Length == 0) return fields;
            // Latin-1 keeps one char per byte, so the parts can be cut as text and decoded as UTF-8 afterwards.
            string text = Encoding.Latin1.GetString(body);
            foreach (string part in text.Split("--" + boundary))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0) continue;
                string head = part.Substring(0, split);
                string value = part.Substring(split + 4);
                if (value.EndsWith("\r\n", StringComparison.Ordinal)) value = value.Substring(0, value.Length - 2);
                string? name = HeaderParameter(head, "name");
                if (name == null) continue;
                string? fileName = HeaderParameter(head, "filename");
                fields.Add(new KeyValuePair<string, string>(name, fileName != null ? "file:" + fileName + " (" + value.Length + " bytes)"
                                                : Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value))));
            }
            return fields;
        }

        static string? HeaderParameter(string head, string parameter)
        {
            foreach (var piece in head.Split(new[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string p = piece.Trim();
                if (p.StartsWith(parameter + "=", StringComparison.OrdinalIgnoreCase))
                    return Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(p.Substring(parameter.Length + 1).Trim('"')));
            }
            return null;
        }
    }
}
