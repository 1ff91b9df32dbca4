// Stand-in for Boomlagoon.JSON (namespace Boomlagoon.JSON), as the game reads backend documents
// and the block formation config with it: JSONObject.Parse, ContainsKey, GetObject, GetNumber,
// GetString, GetArray, enumeration of key/value pairs, JSONValue.Obj/Number, JSONArray.Length and
// its indexer. The text is parsed by Newtonsoft.Json and copied into these plain types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Boomlagoon.JSON
{
	/// <summary>
	/// A JSON object: its key/value pairs in document order (a repeated key keeps the last value).
	/// The getters answer 0 or null when the key is missing or holds another type.
	/// </summary>
	public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
	{
		readonly Dictionary<string, JSONValue> m_Values = new Dictionary<string, JSONValue>();
		readonly List<string> m_Keys = new List<string>();

		/// <summary>
		/// Parses text whose top level is an object. Returns null (and logs an error) for malformed
		/// text or another top-level value.
		/// </summary>
		public static JSONObject Parse(string jsonString)
		{
			if (string.IsNullOrEmpty(jsonString))
			{
				return null;
			}
			try
			{
				using (var reader = new JsonTextReader(new System.IO.StringReader(jsonString)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
				{
					JObject obj = JToken.ReadFrom(reader) as JObject;
					if (obj == null)
					{
						UnityEngine.Debug.LogError("JSONObject.Parse: the text is not a JSON object");
						return null;
					}
					while (reader.Read())
					{
						if (reader.TokenType != JsonToken.Comment)
						{
							UnityEngine.Debug.LogError("JSONObject.Parse: unexpected text after the object, line " + reader.LineNumber);
							return null;
						}
					}
					return FromToken(obj);
				}
			}
			catch (JsonException e)
			{
				UnityEngine.Debug.LogError("JSONObject.Parse: " + e.Message);
				return null;
			}
		}

		internal static JSONObject FromToken(JObject token)
		{
			var result = new JSONObject();
			foreach (JProperty property in token.Properties())
			{
				if (!result.m_Values.ContainsKey(property.Name))
				{
					result.m_Keys.Add(property.Name);
				}
				result.m_Values[property.Name] = JSONValue.FromToken(property.Value);
			}
			return result;
		}

		public bool ContainsKey(string key)
		{
			return key != null && m_Values.ContainsKey(key);
		}

		public JSONObject GetObject(string key)
		{
			JSONValue value = GetValue(key);
			return value != null ? value.Obj : null;
		}

		public JSONArray GetArray(string key)
		{
			JSONValue value = GetValue(key);
			return value != null ? value.Array : null;
		}

		public double GetNumber(string key)
		{
			JSONValue value = GetValue(key);
			return value != null ? value.Number : 0;
		}

		public string GetString(string key)
		{
			JSONValue value = GetValue(key);
			return value != null ? value.Str : null;
		}

		JSONValue GetValue(string key)
		{
			JSONValue value;
			return key != null && m_Values.TryGetValue(key, out value) ? value : null;
		}

		public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
		{
			foreach (string key in m_Keys)
			{
				yield return new KeyValuePair<string, JSONValue>(key, m_Values[key]);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// One JSON value: an object, an array, a number or a string; the other members answer null or 0.
	/// </summary>
	public class JSONValue
	{
		internal string Str { get; private set; }
		public double Number { get; private set; }
		public JSONObject Obj { get; private set; }
		internal JSONArray Array { get; private set; }

		internal static JSONValue FromToken(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object: return new JSONValue { Obj = JSONObject.FromToken((JObject)token) };
				case JTokenType.Array: return new JSONValue { Array = JSONArray.FromToken((JArray)token) };
				case JTokenType.Integer:
				case JTokenType.Float: return new JSONValue { Number = Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture) };
				case JTokenType.String: return new JSONValue { Str = (string)token };
				default: return new JSONValue();
			}
		}
	}

	/// <summary>
	/// A JSON array of values, in document order.
	/// </summary>
	public class JSONArray
	{
		readonly List<JSONValue> m_Values = new List<JSONValue>();

		internal static JSONArray FromToken(JArray token)
		{
			var result = new JSONArray();
			foreach (JToken item in token)
			{
				result.m_Values.Add(JSONValue.FromToken(item));
			}
			return result;
		}

		public int Length
		{
			get { return m_Values.Count; }
		}

		public JSONValue this[int index]
		{
			get { return m_Values[index]; }
		}
	}
}
