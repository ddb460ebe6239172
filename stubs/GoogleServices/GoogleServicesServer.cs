// Stands in for Google sign-in (OAuth 2.0 auth/token, userinfo, ClientLogin) and the YouTube GData API
// (users/default, resumable uploads, ratings, subscriptions): one HTTP server on loopback, routed by path.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace GoogleServices
{
    public sealed class GoogleServicesServer : IDisposable
    {
        /// <summary>The hosts the callers name; map each of them to BaseUri.</summary>
        public static readonly string[] HostNames =
            { "accounts.google.com", "www.googleapis.com", "www.google.com", "gdata.youtube.com", "uploads.gdata.youtube.com" };

        const string UploadsPath = "/resumable/feeds/api/users/default/uploads";
        static readonly XNamespace Media = "http://search.yahoo.com/mrss/", Yt = "http://gdata.youtube.com/schemas/2007";

        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly object gate = new object();
        readonly List<Received> requests = new List<Received>();
        readonly List<IssuedToken> tokens = new List<IssuedToken>();
        readonly List<Upload> uploads = new List<Upload>();
        readonly List<Kept> ratings = new List<Kept>(), subscriptions = new List<Kept>();

        public GoogleServicesServer()
        {
            listener.Start();
            BaseUri = new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
            UserId = NewId(11);
            Task.Run(AcceptLoop);
        }

        public Uri BaseUri { get; }

        // The account: name and id answered by userinfo and users/default, ClientLogin credentials.
        public string UserName { get; set; } = "user";
        public string UserId { get; set; }
        public string Email { get; set; } = "user@example.com";
        public string Password { get; set; } = "password";
        /// <summary>When true the sign-in is refused: the approval page says error=access_denied.</summary>
        public bool RefuseSignIn { get; set; }

        public IReadOnlyList<Received> Requests { get { lock (gate) return requests.ToArray(); } }
        public IReadOnlyList<IssuedToken> Tokens { get { lock (gate) return tokens.ToArray(); } }
        public IReadOnlyList<Upload> Uploads { get { lock (gate) return uploads.ToArray(); } }
        public IReadOnlyList<Kept> Ratings { get { lock (gate) return ratings.ToArray(); } }
        public IReadOnlyList<Kept> Subscriptions { get { lock (gate) return subscriptions.ToArray(); } }

        public void Dispose()
        {
            listener.Stop();
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        // One request per connection (answered with Connection: close).
        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var net = client.GetStream();
                    var input = new BufferedStream(net);
                    var line = ReadLine(input).Split(' ');
                    var r = new Received { Method = line[0], Path = line[1].StartsWith("/") ? line[1] : new Uri(line[1]).PathAndQuery };
                    for (string h; (h = ReadLine(input)) != "";)
                    {
                        int colon = h.IndexOf(':');
                        string key = h.Substring(0, colon).Trim(), value = h.Substring(colon + 1).Trim();
                        r.Headers[key] = r.Headers.TryGetValue(key, out var old) ? old + ", " + value : value;
                    }
                    if (Header(r, "Expect").Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                        Write(net, "HTTP/1.1 100 Continue\r\n\r\n");
                    bool whole = ReadBody(input, r);
                    var reply = whole ? Handle(r) : null;
                    r.Status = reply?.Status ?? 0;
                    r.Reply = reply?.Body;
                    lock (gate) requests.Add(r);
                    if (reply == null)
                        return;
                    var body = Encoding.UTF8.GetBytes(reply.Body);
                    Write(net, "HTTP/1.1 " + reply.Status + " " + (HttpStatusCode)reply.Status + "\r\nContent-Type: " + reply.Type +
                        "; charset=UTF-8\r\nContent-Length: " + body.Length + "\r\n" +
                        (reply.Location != null ? "Location: " + reply.Location + "\r\n" : "") + "Connection: close\r\n\r\n");
                    net.Write(body, 0, body.Length);
                    client.Client.Shutdown(SocketShutdown.Send);
                }
                catch (IOException) { }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }
        }

        Reply Handle(Received r)
        {
            int q = r.Path.IndexOf('?');
            string path = q < 0 ? r.Path : r.Path.Substring(0, q);
            var args = HttpUtility.ParseQueryString(q < 0 ? "" : r.Path.Substring(q + 1));
            bool post = r.Method == "POST";
            if (post && path != UploadsPath)
                args.Add(HttpUtility.ParseQueryString(r.Text));
            Match m;

            if (path == "/o/oauth2/auth")
            {
                // Any client_id and any non-empty redirect_uri pass here, and the answer always
                // goes to this server's approval page; Google rejects unregistered clients and
                // redirect URIs and sends the result to the given redirect URI unless it is the
                // out-of-band one.
                if (args["response_type"] != "code" || string.IsNullOrEmpty(args["client_id"]) || string.IsNullOrEmpty(args["redirect_uri"]))
                    return Page(400, "Error error=invalid_request");
                // The code is issued at once, with no sign-in or consent page, whereas Google asks
                // the user to sign in and approve first.
                string response = RefuseSignIn ? "error=access_denied" : "code=" + Issue("code", args["client_id"]);
                return new Reply(302, "text/html", "", "/o/oauth2/approval?response=" + Uri.EscapeDataString(response));
            }
            if (path == "/o/oauth2/approval" && r.Method == "GET")
            {
                string response = args["response"] ?? "";
                return Page(200, (response.StartsWith("code=") ? "Success " : "Denied ") + response);
            }
            if (path == "/o/oauth2/token" && post)
                return Token(args);
            if (path == "/accounts/ClientLogin")
            {
                if (!string.Equals(args["Email"], Email, StringComparison.OrdinalIgnoreCase) || args["Passwd"] != Password)
                    return new Reply(403, "text/plain", "Error=BadAuthentication");
                return new Reply(200, "text/plain", "SID=" + NewId(16) + "\nLSID=" + NewId(16) + "\nAuth=" + Issue("clientlogin", args["source"]));
            }
            if (!Authorized(r) && !(path.StartsWith(UploadsPath + "/") && r.Method == "PUT"))
                return new Reply(401, "text/plain", "Token invalid");

            if (path == "/oauth2/v2/userinfo" && r.Method == "GET")
                return new Reply(200, "application/json", JsonSerializer.Serialize(new { id = UserId, name = UserName }));
            if (path == "/feeds/api/users/default" && r.Method == "GET")
                return new Reply(200, "application/atom+xml", "<?xml version='1.0' encoding='UTF-8'?><entry xmlns='http://www.w3.org/2005/Atom' xmlns:yt='http://gdata.youtube.com/schemas/2007'><id>tag:youtube.com,2008:user:" +
                    Esc(UserId) + "</id><title>" + Esc(UserName) + "</title><yt:username>" + Esc(UserName) + "</yt:username></entry>");
            if (path == UploadsPath && post)
            {
                var group = ParseEntry(r)?.Element(Media + "group");
                if (group == null)
                    return new Reply(400, "text/plain", "Invalid request XML");
                var upload = new Upload
                {
                    Session = NewId(12), Slug = Header(r, "Slug"), Metadata = r.Text,
                    Title = group.Element(Media + "title")?.Value.Trim(),
                    Privacy = group.Elements().FirstOrDefault(e => e.Name.Namespace == Yt)?.Name.LocalName
                };
                lock (gate) uploads.Add(upload);
                return new Reply(200, "text/plain", "", "https://uploads.gdata.youtube.com" + UploadsPath + "/" + upload.Session);
            }
            if (path.StartsWith(UploadsPath + "/") && r.Method == "PUT")
            {
                Upload upload;
                lock (gate) upload = uploads.Find(u => u.Session == path.Substring(UploadsPath.Length + 1));
                if (upload == null)
                    return new Reply(404, "text/plain", "Unknown upload session");
                upload.VideoId = upload.VideoId ?? NewId(6).Substring(1);
                // The whole file must arrive in one PUT. Content-Range is ignored and 308 Resume
                // Incomplete is never sent, while a real resumable session accepts byte ranges
                // until the file is complete. A repeated PUT replaces Bytes and keeps the same
                // VideoId.
                upload.Bytes = r.Body;
                return new Reply(201, "application/atom+xml", "<?xml version='1.0' encoding='UTF-8'?><entry xmlns='http://www.w3.org/2005/Atom' xmlns:media='http://search.yahoo.com/mrss/' xmlns:yt='http://gdata.youtube.com/schemas/2007'><id>tag:youtube.com,2008:video:" +
                    upload.VideoId + "</id><title>" + Esc(upload.Title) + "</title><author><name>" + Esc(UserName) + "</name><yt:userId>" + Esc(UserId) +
                    "</yt:userId></author><media:group><media:title type='plain'>" + Esc(upload.Title) + "</media:title>" +
                    (upload.Privacy != null ? "<yt:" + upload.Privacy + "/>" : "") + "<yt:videoid>" + upload.VideoId + "</yt:videoid></media:group></entry>");
            }
            if (post && (m = Regex.Match(path, "^/feeds/api/videos/([^/]+)/ratings$")).Success)
            {
                string value = ParseEntry(r)?.Element(Yt + "rating")?.Value;
                if (value != "like" && value != "dislike")
                    return new Reply(400, "text/plain", "Invalid rating");
                // Every rating is appended, even a second one for the same video, and the reply
                // echoes the request XML instead of a full entry as YouTube returns.
                return Keep(ratings, m.Groups[1].Value, value, r);
            }
            if (post && (m = Regex.Match(path, "^/feeds/api/users/([^/]*)/subscriptions$")).Success)
            {
                string user = m.Groups[1].Value, channel = ParseEntry(r)?.Element(Yt + "username")?.Value;
                if (user != "default" && user != UserId)
                    return new Reply(403, "text/plain", "Not the signed-in user");
                if (string.IsNullOrEmpty(channel))
                    return new Reply(400, "text/plain", "Invalid subscription");
                return Keep(subscriptions, user, channel, r);
            }
            return new Reply(404, "text/plain", "Not found");
        }

        // Authorization code and refresh token grants; a code is used once.
        Reply Token(NameValueCollection args)
        {
            string grantType = args["grant_type"], client = args["client_id"];
            string kind = grantType == "authorization_code" ? "code" : grantType == "refresh_token" ? "refresh" : null;
            if (kind == null)
                return new Reply(400, "application/json", JsonSerializer.Serialize(new { error = "unsupported_grant_type" }));
            string presented = kind == "code" ? args["code"] : args["refresh_token"];
            lock (gate)
            {
                var grant = tokens.Find(t => t.Kind == kind && t.Value == presented && t.Valid && t.ClientId == client);
                if (grant == null)
                    return new Reply(400, "application/json", JsonSerializer.Serialize(new { error = "invalid_grant" }));
                grant.Valid = kind != "code";
            }
            string access = Issue("access", client);
            return new Reply(200, "application/json", kind == "refresh"
                ? JsonSerializer.Serialize(new { access_token = access, token_type = "Bearer", expires_in = 3600 })
                : JsonSerializer.Serialize(new { access_token = access, token_type = "Bearer", expires_in = 3600, refresh_token = Issue("refresh", client) }));
        }

        // Accepts an issued access token as "Bearer x" and a ClientLogin token as "GoogleLogin auth=x".
        bool Authorized(Received r)
        {
            string h = Header(r, "Authorization");
            string token = h.StartsWith("Bearer ") ? h.Substring(7) : h.StartsWith("GoogleLogin auth=") ? h.Substring(17) : null;
            string kind = h.StartsWith("Bearer ") ? "access" : "clientlogin";
            lock (gate)
                return !string.IsNullOrEmpty(token) && tokens.Exists(t => t.Value == token && t.Valid && t.Kind == kind);
        }

        string Issue(string kind, string client)
        {
            var token = new IssuedToken { Kind = kind, Value = kind + "." + NewId(16), ClientId = client };
            lock (gate) tokens.Add(token);
            return token.Value;
        }

        Reply Keep(List<Kept> list, string id, string value, Received r)
        {
            lock (gate) list.Add(new Kept { Id = id, Value = value, Xml = r.Text });
            return new Reply(201, "application/atom+xml", r.Text);
        }

        static XElement ParseEntry(Received r)
        {
            try { return XElement.Parse(r.Text); }
            catch (XmlException) { return null; }
        }

        static Reply Page(int status, string title)
        {
            return new Reply(status, "text/html", "<html><head><title>" + Esc(title) + "</title></head><body>" + Esc(title) + "</body></html>");
        }

        static string Header(Received r, string name)
        {
            return r.Headers.TryGetValue(name, out var value) ? value : "";
        }

        static string Esc(string text)
        {
            return SecurityElement.Escape(text ?? "");
        }

        static string NewId(int bytes)
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
        }

        static void Write(Stream s, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            s.Write(bytes, 0, bytes.Length);
        }

        static string ReadLine(Stream s)
        {
            var line = new StringBuilder();
            for (int b; (b = s.ReadByte()) != '\n';)
            {
                if (b < 0)
                    throw new EndOfStreamException();
                if (b != '\r')
                    line.Append((char)b);
            }
            return line.ToString();
        }

        // Reads a Content-Length or chunked body; false when the client broke off first (what came is kept).
        static bool ReadBody(Stream s, Received r)
        {
            var body = new MemoryStream();
            try
            {
                if (Header(r, "Transfer-Encoding").Contains("chunked", StringComparison.OrdinalIgnoreCase))
                {
                    for (int size; (size = Convert.ToInt32(ReadLine(s).Split(';')[0].Trim(), 16)) > 0; ReadLine(s))
                        Copy(s, body, size);
                    while (ReadLine(s) != "") { }
                }
                else if (Header(r, "Content-Length") != "")
                    Copy(s, body, long.Parse(Header(r, "Content-Length")));
                return true;
            }
            catch (IOException) { return false; }
            finally { r.Body = body.ToArray(); }
        }

        static void Copy(Stream s, Stream to, long count)
        {
            var buffer = new byte[81920];
            for (int got; count > 0; count -= got)
            {
                got = s.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
                if (got <= 0)
                    throw new EndOfStreamException();
                to.Write(buffer, 0, got);
            }
        }

        sealed class Reply
        {
            public Reply(int status, string type, string body, string location = null)
            {
                Status = status; Type = type; Body = body; Location = location;
            }
            public int Status;
            public string Type, Body, Location;
        }
    }
}
