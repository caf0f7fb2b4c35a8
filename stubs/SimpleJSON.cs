// Stand-in for the SimpleJSON library: JSON.Parse and node["key"].Value over System.Text.Json, which does
// the parsing. A missing key gives a node whose Value is empty.
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		readonly JsonElement element;
		readonly bool present;

		internal JSONNode(JsonElement element, bool present)
		{
			this.element = element;
			this.present = present;
		}

		public JSONNode this[string key]
		{
			get
			{
				if (present && element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement child))
					return new JSONNode(child, true);
				return new JSONNode(default, false);
			}
		}

		/// <summary>A string's text, or the raw text of a number or literal.</summary>
		public string Value
		{
			get
			{
				if (!present)
					return string.Empty;
				return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
			}
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			using (JsonDocument document = JsonDocument.Parse(text))
				return new JSONNode(document.RootElement.Clone(), true);
		}
	}
}
