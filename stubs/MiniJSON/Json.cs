// Stand-in for the MiniJSON codec the scripts use (namespace DraveRix.MiniJSON), on System.Text.Json:
// objects become Dictionary<string, object>, arrays List<object>, numbers long or double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace DraveRix.MiniJSON
{
    public static class Json
    {
        /// <summary>The value the JSON text holds, or null when the text is null or not JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return ToObject(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        dict[p.Name] = ToObject(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l))
                    {
                        return l;
                    }
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Serialize(object obj)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream))
                {
                    Write(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void Write(Utf8JsonWriter w, object obj)
        {
            if (obj == null)
            {
                w.WriteNullValue();
            }
            else if (obj is string s)
            {
                w.WriteStringValue(s);
            }
            else if (obj is bool b)
            {
                w.WriteBooleanValue(b);
            }
            else if (obj is IDictionary dict)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in dict)
                {
                    w.WritePropertyName(entry.Key.ToString());
                    Write(w, entry.Value);
                }
                w.WriteEndObject();
            }
            else if (obj is IEnumerable list)
            {
                w.WriteStartArray();
                foreach (object item in list)
                {
                    Write(w, item);
                }
                w.WriteEndArray();
            }
            else if (obj is float || obj is double || obj is decimal)
            {
                w.WriteNumberValue(Convert.ToDouble(obj, CultureInfo.InvariantCulture));
            }
            else if (obj is Enum)
            {
                // An enum is written as its number here, while MiniJSON writes the enum's name as
                // a JSON string.
                w.WriteNumberValue(Convert.ToInt64(obj, CultureInfo.InvariantCulture));
            }
            else if (obj is IConvertible && !(obj is char))
            {
                // Other IConvertible values such as DateTime go through Convert.ToInt64, which
                // throws for them, while MiniJSON writes their ToString text as a string.
                w.WriteNumberValue(Convert.ToInt64(obj, CultureInfo.InvariantCulture));
            }
            else
            {
                w.WriteStringValue(obj.ToString());
            }
        }
    }
}
