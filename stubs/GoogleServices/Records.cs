// Stands in for Google's and YouTube's server-side records: what the stand-in server received, issued and kept.
using System;
using System.Collections.Generic;
using System.Text;

namespace GoogleServices
{
    /// <summary>One request as it arrived (recorded whether or not it was authorized or complete).</summary>
    public sealed class Received
    {
        public string Method { get; internal set; }
        /// <summary>Path and query as sent, e.g. "/o/oauth2/auth?client_id=...".</summary>
        public string Path { get; internal set; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body { get; internal set; }
        public string Text => Encoding.UTF8.GetString(Body ?? new byte[0]);
        /// <summary>Status answered; 0 when the client broke off before its body was complete.</summary>
        public int Status { get; internal set; }
        public string Reply { get; internal set; }
    }

    /// <summary>A token the server issued. Kind is "code", "access", "refresh" or "clientlogin".
    /// A test may set Valid to false to revoke it; a code turns invalid once traded.</summary>
    public sealed class IssuedToken
    {
        public string Kind { get; internal set; }
        public string Value { get; internal set; }
        /// <summary>client_id of the sign-in (OAuth) or the ClientLogin source.</summary>
        public string ClientId { get; internal set; }
        public bool Valid { get; set; } = true;
    }

    /// <summary>A resumable upload: the metadata POST, then the bytes of the PUT to its session.</summary>
    public sealed class Upload
    {
        public string Session { get; internal set; }
        public string Slug { get; internal set; }
        public string Title { get; internal set; }
        /// <summary>Local name of the yt: element in media:group, e.g. "private" or "public".</summary>
        public string Privacy { get; internal set; }
        public string Metadata { get; internal set; }
        /// <summary>Null until a PUT to the session has been received whole.</summary>
        public byte[] Bytes { get; internal set; }
        public string VideoId { get; internal set; }
    }

    /// <summary>A rating (Id = video id, Value = "like"/"dislike") or a subscription
    /// (Id = user in the path, Value = yt:username subscribed to), with the posted XML.</summary>
    public sealed class Kept
    {
        public string Id { get; internal set; }
        public string Value { get; internal set; }
        public string Xml { get; internal set; }
    }
}
