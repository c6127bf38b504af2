// Stand-in for the MiniJSON plug-in (namespace MiniJSON, and the copy the Facebook SDK ships as
// Facebook.MiniJSON): JSON text to and from Dictionary<string, object>, List<object>, string,
// long, double, bool and null. The parsing and writing is done by Newtonsoft.Json.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Parses a JSON string. Objects become Dictionary&lt;string, object&gt;, arrays
        /// List&lt;object&gt;, whole numbers long, other numbers double. Returns null when the text
        /// is null or not valid JSON.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                {
                    var token = JToken.ReadFrom(reader);
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment)
                        {
                            return null;
                        }
                    }
                    return ToObject(token);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// The game passes a second flag to some calls; every caller passes false, which reads the
        /// text the same way as the one-argument form.
        /// </summary>
        public static object Deserialize(string json, bool flag)
        {
            return Deserialize(json);
        }

        /// <summary>
        /// Writes dictionaries, lists, strings, numbers, booleans and null as JSON; any other value,
        /// an enum too, is written as the string of its ToString().
        /// </summary>
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(ToToken(obj), Formatting.None);
        }

        static object ToObject(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var property in (JObject)token)
                    {
                        dict[property.Key] = ToObject(property.Value);
                    }
                    return dict;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var item in (JArray)token)
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JTokenType.Integer:
                    var value = ((JValue)token).Value;
                    return value is long ? value : (object)(double)token;
                case JTokenType.Float:
                    return (double)token;
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return (string)token;
            }
        }

        static JToken ToToken(object obj)
        {
            if (obj == null)
            {
                return JValue.CreateNull();
            }
            if (obj is string || obj is bool || obj is char)
            {
                return new JValue(obj);
            }
            if (obj is float || obj is double || obj is decimal)
            {
                return new JValue(System.Convert.ToDouble(obj));
            }
            if (obj is sbyte || obj is byte || obj is short || obj is ushort || obj is int || obj is uint || obj is long || obj is ulong)
            {
                return new JValue(obj);
            }
            if (obj is IDictionary dictionary)
            {
                var result = new JObject();
                foreach (DictionaryEntry entry in dictionary)
                {
                    result[entry.Key.ToString()] = ToToken(entry.Value);
                }
                return result;
            }
            if (obj is IEnumerable enumerable)
            {
                var result = new JArray();
                foreach (var item in enumerable)
                {
                    result.Add(ToToken(item));
                }
                return result;
            }
            return new JValue(obj.ToString());
        }
    }
}

namespace Facebook.MiniJSON
{
    /// <summary>The Facebook SDK's copy of MiniJSON; it reads the same way.</summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return global::MiniJSON.Json.Deserialize(json);
        }
    }
}
