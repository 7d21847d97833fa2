// Stand-in for the SimpleJSON library (JSON.Parse and JSONNode, as GetText reads the question
// list), handing on to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => new JSONNode(JsonDocument.Parse(aJSON).RootElement);
    }

    public class JSONNode
    {
        private readonly JsonElement element;

        public JSONNode(JsonElement element)
        {
            this.element = element;
        }

        public JSONNode this[int aIndex] => new JSONNode(element[aIndex]);

        public JSONNode this[string aKey] => new JSONNode(element.GetProperty(aKey));

        public int Count => element.GetArrayLength();

        /// <summary>
        /// A string as it is, any other value as its JSON text.
        /// </summary>
        public string Value => element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();

        public int AsInt => int.Parse(Value);
    }
}
