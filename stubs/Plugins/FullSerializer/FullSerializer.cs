// Stand-in for FullSerializer (namespace FullSerializer), as the game's table classes call it:
// new fsSerializer().TryDeserialize(fsJsonParser.Parse(json), ref rows) into a List<Row> or a Data
// object, ignoring the returned fsResult. The work is handed on to Newtonsoft.Json.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
	/// <summary>
	/// Parsed JSON: the token tree, or the reason the text could not be parsed.
	/// </summary>
	public sealed class fsData
	{
		internal readonly JToken Token;
		internal readonly string ParseError;

		internal fsData(JToken token, string parseError)
		{
			Token = token;
			ParseError = parseError;
		}

		public override string ToString()
		{
			return Token != null ? Token.ToString(Formatting.None) : "(unparsed: " + ParseError + ")";
		}
	}

	/// <summary>
	/// Outcome of a parse or deserialize: success, or failure with its message.
	/// </summary>
	public struct fsResult
	{
		internal readonly string Message;

		internal fsResult(string failure)
		{
			Message = failure;
		}

		internal bool Succeeded { get { return Message == null; } }
		internal bool Failed { get { return Message != null; } }
		internal static fsResult Success { get { return new fsResult(null); } }

		public override string ToString()
		{
			return Succeeded ? "Success" : "Failure: " + Message;
		}
	}

	/// <summary>
	/// Parses JSON text. Malformed text does not throw: it gives an fsData that every
	/// TryDeserialize refuses, leaving the caller's instance as it was.
	/// </summary>
	public static class fsJsonParser
	{
		public static fsData Parse(string input)
		{
			if (input == null)
			{
				return new fsData(null, "no JSON text (null)");
			}
			try
			{
				using (var reader = new JsonTextReader(new System.IO.StringReader(input)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
				{
					JToken token = JToken.ReadFrom(reader);
					while (reader.Read())
					{
						if (reader.TokenType != JsonToken.Comment)
						{
							return new fsData(null, "unexpected text after the JSON value, line " + reader.LineNumber);
						}
					}
					return new fsData(token, null);
				}
			}
			catch (JsonException e)
			{
				return new fsData(null, e.Message);
			}
		}
	}

	/// <summary>
	/// Maps parsed JSON onto a type by its public fields and public settable properties (unknown
	/// keys ignored, missing ones left as they are). A non-null class instance passed in is filled
	/// in place, so field initialisers stay for keys the JSON lacks; dictionary keys may be numbers
	/// written as strings. On failure the result says why and the instance is left as it was
	/// (an object filled in place may keep the members read before the failing one).
	/// </summary>
	public class fsSerializer
	{
		static readonly JsonSerializer s_Json = JsonSerializer.Create(new JsonSerializerSettings
		{
			MissingMemberHandling = MissingMemberHandling.Ignore,
			DateParseHandling = DateParseHandling.None,
			FloatParseHandling = FloatParseHandling.Double,
		});

		public fsResult TryDeserialize<T>(fsData data, ref T instance)
		{
			if (data == null)
			{
				return new fsResult("no data (null)");
			}
			if (data.Token == null)
			{
				return new fsResult("JSON could not be parsed: " + data.ParseError);
			}
			try
			{
				if (data.Token.Type == JTokenType.Null)
				{
					instance = default(T);
				}
				else if (instance != null && !typeof(T).IsValueType && data.Token is JContainer && !(instance is Array) && !(instance is string))
				{
					using (JsonReader reader = data.Token.CreateReader())
					{
						s_Json.Populate(reader, instance);
					}
				}
				else
				{
					instance = data.Token.ToObject<T>(s_Json);
				}
				return fsResult.Success;
			}
			catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
			{
				return new fsResult("cannot read " + typeof(T).Name + ": " + e.Message);
			}
		}
	}
}
