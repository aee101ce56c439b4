// Stands in for Facebook.MiniJSON.Json from the Facebook SDK for Unity, on System.Text.Json: Deserialize gives
// Dictionary<string,object>, List<object>, string, long, double, bool or null (null for text that isn't JSON).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        public static string Serialize(object obj) { return JsonSerializer.Serialize(obj); }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(ToObject).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
