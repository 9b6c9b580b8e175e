// Stand-in for the SimpleJSON source file (third-party, not served): a small replacement on
// System.Text.Json with the members the scripts call.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string pText)
		{
			using (JsonDocument lDocument = JsonDocument.Parse(pText))
			{
				return new JSONNode(lDocument.RootElement.Clone());
			}
		}
	}

	public class JSONNode
	{
		private readonly JsonElement mElement;

		internal JSONNode(JsonElement pElement)
		{
			mElement = pElement;
		}

		/// <summary>
		/// Null when this is no object or has no such key.
		/// </summary>
		public JSONNode this[string pKey] => mElement.ValueKind == JsonValueKind.Object && mElement.TryGetProperty(pKey, out JsonElement lValue) ? new JSONNode(lValue) : null;

		public JSONNode this[int pIndex] => pIndex < Count ? new JSONNode(mElement[pIndex]) : null;

		/// <summary>
		/// The length of an array; 0 for anything else.
		/// </summary>
		public int Count => mElement.ValueKind == JsonValueKind.Array ? mElement.GetArrayLength() : 0;

		public IEnumerable<string> Keys => mElement.EnumerateObject().Select(p => p.Name);

		/// <summary>
		/// A string's text, or the JSON text of any other value.
		/// </summary>
		public string Value => mElement.ValueKind == JsonValueKind.String ? mElement.GetString() : mElement.GetRawText();

		public float AsFloat => mElement.GetSingle();
		public double AsDouble => mElement.GetDouble();
		public int AsInt => mElement.GetInt32();

		/// <summary>
		/// Null for a null node; a value that is not a string throws.
		/// </summary>
		public static implicit operator string(JSONNode pNode) => pNode?.mElement.GetString();
	}
}
