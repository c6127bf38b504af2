// Stand-in for the game engine (UnityEngine): web requests. There is no network here: a request is
// done at once and ends with a connection error and no response.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);

        public void AddField(string fieldName, string value, Encoding e) => fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? "")));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());


        public Dictionary<string, string> headers
            => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        // The fields url-encoded as name=value pairs joined by '&'.
        public byte[] data
            => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.Value)))));
    }

    public sealed class WWW : IDisposable
    {
        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            error = "Cannot connect to destination host";
        }

        public string url { get; }
        public bool isDone => true;
        public float progress => 1f;
        public string error { get; }
        public byte[] bytes => new byte[0];
        public string text => "";
        public Texture2D texture => new Texture2D(2, 2);
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();


        public void Dispose() { }

        // Url-encodes s the engine's way: a space as '+', other reserved bytes as lower-case %xx.
        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);

        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s == "") return "";
            string encoded = WebUtility.UrlEncode(e == Encoding.UTF8 ? s : Encoding.UTF8.GetString(Encoding.Convert(e, Encoding.UTF8, e.GetBytes(s))));
            return Regex.Replace(encoded, "%[0-9A-F]{2}", m => m.Value.ToLowerInvariant());
        }

    }
}
