// Stand-in for SimpleJSON: a small working replacement written from the game's callers,
// parsing and writing JSON through System.Text.Json. Not the original library.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public class JSONNode
	{
		/// <summary>
		/// A key or index that is not there gives a fresh JSONMissing whose setters do nothing, so
		/// node["a"]["b"] = x stores nothing, unlike SimpleJSON, whose placeholder adds itself to
		/// its parent when assigned.
		/// </summary>
		public virtual JSONNode this[string _key] { get { return new JSONMissing(); } set {} }
		public virtual JSONNode this[int _index] { get { return new JSONMissing(); } set {} }
		public virtual int Count { get { return 0; } }
		public virtual string Value { get { return ""; } set {} }

		public virtual JSONArray AsArray { get { return this as JSONArray ?? new JSONArray(); } }
		public virtual JSONClass AsObject { get { return this as JSONClass ?? new JSONClass(); } }
		/// <summary>
		/// Text that is not a bool falls back to the number, so "yes" reads false here, unlike
		/// SimpleJSON, which reads any non-empty text as true.
		/// </summary>
		public bool AsBool { get { return bool.TryParse(Value, out bool b) ? b : AsFloat != 0; } }
		public int AsInt { get { return (int)AsFloat; } }
		public float AsFloat { get { return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0; } }

		internal virtual JsonNode ToJson() { return JsonValue.Create(Value); }
		public override string ToString() { JsonNode n = ToJson(); return n == null ? "null" : n.ToJsonString(); }

		public static implicit operator JSONNode(string _value) { return new JSONData(_value); }
		public static implicit operator string(JSONNode _node) { return (object)_node == null || _node is JSONMissing ? null : _node.Value; }
		public static bool operator ==(JSONNode _a, object _b)
		{
			if (_b == null) return (object)_a == null || _a is JSONMissing;
			return ReferenceEquals(_a, _b);
		}
		public static bool operator !=(JSONNode _a, object _b) { return !(_a == _b); }
		public override bool Equals(object _o) { return this == _o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static JSONNode From(JsonNode _node)
		{
			if (_node is JsonObject o)
			{
				JSONClass c = new JSONClass();
				foreach (KeyValuePair<string, JsonNode> pair in o) c[pair.Key] = From(pair.Value);
				return c;
			}
			if (_node is JsonArray a)
			{
				JSONArray arr = new JSONArray();
				foreach (JsonNode n in a) arr.Add(From(n));
				return arr;
			}
			if (_node is JsonValue v)
			{
				JsonElement e = v.GetValue<JsonElement>();
				return new JSONData(e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText());
			}
			return new JSONData("null");
		}
	}

	// a key that is not there: equal to null, read as 0, false or empty
	public class JSONMissing : JSONNode {}

	public class JSONData : JSONNode
	{
		string m_value;
		public JSONData(string _value) { m_value = _value; }
		public JSONData(int _value) { m_value = _value.ToString(CultureInfo.InvariantCulture); }
		public JSONData(float _value) { m_value = _value.ToString(CultureInfo.InvariantCulture); }
		public JSONData(bool _value) { m_value = _value ? "true" : "false"; }
		public override string Value { get { return m_value; } set { m_value = value; } }
	}

	public class JSONArray : JSONNode
	{
		List<JSONNode> m_list = new List<JSONNode>();
		public override JSONNode this[int _index]
		{
			get { return _index >= 0 && _index < m_list.Count ? m_list[_index] : new JSONMissing(); }
			set { if (_index >= 0 && _index < m_list.Count) m_list[_index] = value; else m_list.Add(value); }
		}
		public override int Count { get { return m_list.Count; } }
		public void Add(JSONNode _node) { m_list.Add(_node); }
		internal override JsonNode ToJson() { return new JsonArray(m_list.Select(n => n.ToJson()).ToArray()); }
	}

	public class JSONClass : JSONNode
	{
		Dictionary<string, JSONNode> m_dict = new Dictionary<string, JSONNode>();
		public override JSONNode this[string _key]
		{
			get { return m_dict.TryGetValue(_key, out JSONNode n) ? n : new JSONMissing(); }
			set { m_dict[_key] = value ?? new JSONData(""); }
		}
		public override int Count { get { return m_dict.Count; } }
		public void Add(string _key, JSONNode _node) { this[_key] = _node; }
		public JSONNode Remove(string _key) { m_dict.Remove(_key, out JSONNode n); return n; }
		internal override JsonNode ToJson()
		{
			JsonObject o = new JsonObject();
			foreach (KeyValuePair<string, JSONNode> pair in m_dict) o[pair.Key] = pair.Value.ToJson();
			return o;
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string _json) { return JSONNode.From(JsonNode.Parse(_json, null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip })); }
	}
}
