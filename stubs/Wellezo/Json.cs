// Stand-in for the vendor SDK's JSON helper (Wellezo.Zdk.ZMiniJSON.Json): hands on to .NET's JSON
// reader and writer. Objects read as Dictionary<string, object>, arrays as List<object>, whole
// numbers as long, other numbers as double.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace Wellezo.Zdk.ZMiniJSON
{
    public static class Json
    {
        // The value the text holds, or null where it is not JSON.
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                    return Read(document.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                        dict[property.Name] = Read(property.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                        list.Add(Read(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out long whole) ? whole : (object)element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Serialize(object value)
        {
            var buffer = new System.IO.MemoryStream();
            using (var writer = new Utf8JsonWriter(buffer))
                Write(writer, value);
            return System.Text.Encoding.UTF8.GetString(buffer.ToArray());
        }

        private static void Write(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    break;
                case string s:
                    writer.WriteStringValue(s);
                    break;
                case bool b:
                    writer.WriteBooleanValue(b);
                    break;
                case IDictionary dict:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        writer.WritePropertyName(System.Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        Write(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case IEnumerable items:
                    writer.WriteStartArray();
                    foreach (object item in items)
                        Write(writer, item);
                    writer.WriteEndArray();
                    break;
                case float _:
                case double _:
                case decimal _:
                    writer.WriteNumberValue(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    break;
                case System.Enum _:
                    writer.WriteStringValue(value.ToString());
                    break;
                default:
                    if (value is System.IConvertible && !(value is char))
                        writer.WriteNumberValue(System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    else
                        writer.WriteStringValue(value.ToString());
                    break;
            }
        }
    }
}
