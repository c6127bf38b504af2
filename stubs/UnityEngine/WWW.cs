// Stand-in for the game engine (UnityEngine): web requests. A WWW makes its HTTP request at once
// (System.Net.Http; a POST when it is given data, a GET otherwise) and is done when the answer has
// come: its text and bytes, the response headers with the status line under "STATUS", and an
// error for an HTTP error status or when no answer came.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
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
            var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                {
                    request.Content.Headers.Remove(header.Key);
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            request.Headers.ExpectContinue = false;
            answer = Send(request);
        }

        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true });

        readonly Task answer;
        byte[] body = new byte[0];
        string failure;

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var header in response.Headers.Concat(response.Content.Headers))
                        received[header.Key] = string.Join(", ", header.Value);
                    received["STATUS"] = $"HTTP/{response.Version.Major}.{response.Version.Minor} {(int)response.StatusCode} {response.ReasonPhrase}";
                    responseHeaders = received;
                    if (!response.IsSuccessStatusCode) failure = $"{(int)response.StatusCode} {response.ReasonPhrase}";
                }
            }
            catch (Exception)
            {
                failure = "Cannot connect to destination host";
            }
        }

        public string url { get; }
        public bool isDone => answer.IsCompleted;
        /// <summary>
        /// Progress jumps straight from 0 to 1 in this stub, unlike Unity, which reports the
        /// fraction downloaded so far.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public string error => isDone ? failure : null;
        public byte[] bytes => isDone ? body : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// Always a fresh 2 by 2 texture in this stub, with the downloaded bytes ignored, unlike
        /// Unity, which decodes the answer as an image.
        /// </summary>
        public Texture2D texture => new Texture2D(2, 2);
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();


        /// <summary>
        /// Does nothing in this stub, while Unity's Dispose aborts a request that is still running
        /// and frees it.
        /// </summary>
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
