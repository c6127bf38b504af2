using System;
using System.Collections.Generic;
using System.IO;

namespace TeldaRel.Localize
{
    /// <summary>
    /// Looks up the game's display strings by key. The table is the text file Text.txt that ships
    /// inside the game's assembly: one "key=value" a line, "#" starts a comment, and "\n" in a
    /// value stands for a line break. It is read once, on the first lookup.
    /// </summary>
    public static class Text
    {
        public const string ResourceName = "TeldaRel.Localize.Text.txt";

        private static Dictionary<string, string> table;

        private static Dictionary<string, string> Table
        {
            get
            {
                if (table == null)
                {
                    table = Load();
                }
                return table;
            }
        }

        public static bool ContainsKey(string key)
        {
            return key != null && Table.ContainsKey(key);
        }

        /// <summary>
        /// Returns the text for key, filled in with args as by string.Format. An unknown key comes
        /// back as the key itself, so a missing text shows where it belongs instead of failing.
        /// </summary>
        public static string Get(string key, params object[] args)
        {
            string value;
            if (key == null || !Table.TryGetValue(key, out value))
            {
                UnityEngine.Debug.LogWarning("Localize.Text: no text for key " + key);
                return key;
            }
            return (args == null || args.Length == 0) ? value : string.Format(value, args);
        }

        private static Dictionary<string, string> Load()
        {
            var result = new Dictionary<string, string>();
            using (Stream stream = typeof(Text).Assembly.GetManifestResourceStream(ResourceName))
            {
                if (stream == null)
                {
                    return result;
                }
                using (var reader = new StreamReader(stream))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int separator = line.IndexOf('=');
                        if (line.StartsWith("#", StringComparison.Ordinal) || separator <= 0)
                        {
                            continue;
                        }
                        result[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Replace("\\n", "\n");
                    }
                }
            }
            return result;
        }
    }
}
