// Stands in for SimpleJSON (JSONNode, JSON.Parse), parsing with System.Text.Json. [int] indexes an array, or an
// object's values in order; a missing entry is null. ToString() is the node's JSON text (a string keeps its
// quotes); the string conversion is the node's Value (a string without quotes). JSONBinaryTag is src/SimpleJSON's.
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonElement mElement;
        JSONNode(JsonElement element) { mElement = element; }

        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument doc = JsonDocument.Parse(aJSON)) return new JSONNode(doc.RootElement.Clone());
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= Count) return null;
                return new JSONNode(mElement.ValueKind == JsonValueKind.Array ? mElement[aIndex] : mElement.EnumerateObject().ElementAt(aIndex).Value);
            }
        }

        public int Count
        {
            get
            {
                switch (mElement.ValueKind)
                {
                    case JsonValueKind.Array: return mElement.GetArrayLength();
                    case JsonValueKind.Object: return mElement.EnumerateObject().Count();
                    default: return 0;
                }
            }
        }

        public string Value
        {
            get
            {
                switch (mElement.ValueKind)
                {
                    case JsonValueKind.String: return mElement.GetString();
                    case JsonValueKind.Object: case JsonValueKind.Array: return "";
                    default: return mElement.GetRawText();
                }
            }
        }

        public static implicit operator string(JSONNode d) { return d is null ? null : d.Value; }
        public override string ToString() { return mElement.GetRawText(); }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
    }
}
