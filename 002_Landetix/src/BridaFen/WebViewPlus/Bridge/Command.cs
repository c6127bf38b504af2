using System;
using System.Collections.Generic;

namespace BridaFen.WebViewPlus.Bridge
{
    /// <summary>
    /// A call from a web page to the game: an address in one of the game's schemes,
    /// "scheme://host/path?key=value&amp;...", read as its scheme, its path ("/host/path") and its
    /// parameters (unescaped).
    /// </summary>
    public class Command
    {
        public Command(string scheme, string path, Dictionary<string, string> parameters)
        {
            this.Scheme = scheme;
            this.Path = path;
            this.Parameters = parameters;
        }

        public string Scheme { get; private set; }

        public string Path { get; private set; }

        public Dictionary<string, string> Parameters { get; private set; }

        /// <summary> The command in url; null when url has no scheme. </summary>
        public static Command Parse(string url)
        {
            int schemeEnd = url != null ? url.IndexOf("://", StringComparison.Ordinal) : -1;
            if (schemeEnd <= 0)
            {
                return null;
            }
            string rest = url.Substring(schemeEnd + 3);
            string query = string.Empty;
            int queryStart = rest.IndexOf('?');
            if (queryStart >= 0)
            {
                query = rest.Substring(queryStart + 1);
                rest = rest.Substring(0, queryStart);
            }

            var parameters = new Dictionary<string, string>();
            foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(equals >= 0 ? pair.Substring(0, equals) : pair);
                parameters[key] = equals >= 0 ? Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' ')) : string.Empty;
            }
            return new Command(url.Substring(0, schemeEnd).ToLowerInvariant(), "/" + rest, parameters);
        }
    }
}
