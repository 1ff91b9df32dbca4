// Stand-in for the Tiny-JSON library (namespace Tiny): the encoder, Json.Encode.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Tiny
{
	/// <summary>
	/// Writes an object graph as JSON. Objects and structs are written as their instance fields
	/// (public and non-public, inherited ones too) except those marked [NonSerialized]; the field
	/// of an auto-property is written under the property's name, and a field of type object by
	/// its runtime type. Enums are written as numbers, Guid and DateTime (ISO 8601) as strings,
	/// and all text as ASCII with \u escapes. Safe to call from any thread.
	/// </summary>
	public static class Json
	{
		public static string Encode(object obj, bool pretty = false)
		{
			var sb = new StringBuilder(256);
			WriteValue(sb, obj, pretty, 0);
			return sb.ToString();
		}

		static void WriteValue(StringBuilder sb, object value, bool pretty, int depth)
		{
			if (depth > 64)
			{
				throw new InvalidOperationException("Json.Encode: object graph too deep (cycle?)");
			}

			switch (value)
			{
				case null: sb.Append("null"); return;
				case string s: WriteString(sb, s); return;
				case bool b: sb.Append(b ? "true" : "false"); return;
				case char c: WriteString(sb, c.ToString()); return;
				case float f: WriteFloat(sb, f, float.IsFinite(f)); return;
				case double d: WriteFloat(sb, d, double.IsFinite(d)); return;
				case decimal m: sb.Append(m.ToString(CultureInfo.InvariantCulture)); return;
				case Enum e: sb.Append(Convert.ToInt64(e, CultureInfo.InvariantCulture)); return;
				case Guid g: WriteString(sb, g.ToString()); return;
				case DateTime dt: WriteString(sb, dt.ToString("o", CultureInfo.InvariantCulture)); return;
				case IFormattable n when value.GetType().IsPrimitive:
					sb.Append(n.ToString(null, CultureInfo.InvariantCulture)); return;
				case IDictionary dict: WriteDictionary(sb, dict, pretty, depth); return;
				case IEnumerable list: WriteList(sb, list, pretty, depth); return;
			}

			WriteObject(sb, value, pretty, depth);
		}

		static void WriteFloat(StringBuilder sb, IFormattable number, bool finite)
		{
			// JSON has no NaN or Infinity.
			sb.Append(finite ? number.ToString("R", CultureInfo.InvariantCulture) : "null");
		}

		static void WriteList(StringBuilder sb, IEnumerable list, bool pretty, int depth)
		{
			sb.Append('[');
			bool first = true;
			foreach (var item in list)
			{
				Separate(sb, ref first, pretty, depth + 1);
				WriteValue(sb, item, pretty, depth + 1);
			}
			Close(sb, first, pretty, depth, ']');
		}

		static void WriteDictionary(StringBuilder sb, IDictionary dict, bool pretty, int depth)
		{
			sb.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in dict)
			{
				Separate(sb, ref first, pretty, depth + 1);
				WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
				sb.Append(pretty ? ": " : ":");
				WriteValue(sb, entry.Value, pretty, depth + 1);
			}
			Close(sb, first, pretty, depth, '}');
		}

		static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
		{
			sb.Append('{');
			bool first = true;
			foreach (var field in FieldsOf(obj.GetType()))
			{
				Separate(sb, ref first, pretty, depth + 1);
				WriteString(sb, field.Name);
				sb.Append(pretty ? ": " : ":");
				WriteValue(sb, field.Field.GetValue(obj), pretty, depth + 1);
			}
			Close(sb, first, pretty, depth, '}');
		}

		static void Separate(StringBuilder sb, ref bool first, bool pretty, int depth)
		{
			if (!first)
			{
				sb.Append(',');
			}
			first = false;
			if (pretty)
			{
				sb.Append('\n').Append('\t', depth);
			}
		}

		static void Close(StringBuilder sb, bool empty, bool pretty, int depth, char bracket)
		{
			if (pretty && !empty)
			{
				sb.Append('\n').Append('\t', depth);
			}
			sb.Append(bracket);
		}

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						// Everything outside printable ASCII is escaped, so the output is pure ASCII
						// (the event writer counts one byte per char).
						if (c < 0x20 || c > 0x7e)
						{
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			sb.Append('"');
		}

		// ---- field lists, shared with JsonMapper ----

		internal struct NamedField
		{
			public string Name;
			public FieldInfo Field;
		}

		static readonly ConcurrentDictionary<Type, NamedField[]> s_fields = new ConcurrentDictionary<Type, NamedField[]>();

		/// <summary>
		/// The serialised fields of a type, base class fields first; a base field hidden by a
		/// derived field of the same name is left out.
		/// </summary>
		internal static NamedField[] FieldsOf(Type type)
		{
			return s_fields.GetOrAdd(type, t =>
			{
				var list = new System.Collections.Generic.List<NamedField>();
				var seen = new System.Collections.Generic.HashSet<string>();
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				for (var cur = t; cur != null && cur != typeof(object) && cur != typeof(ValueType); cur = cur.BaseType)
				{
					foreach (var f in cur.GetFields(flags))
					{
						if (f.IsNotSerialized)
						{
							continue;
						}
						string name = f.Name;
						// Compiler-made fields (<X>k__BackingField, <X>i__Field) are written as X.
						if (name.StartsWith("<") && name.IndexOf('>') > 1)
						{
							name = name.Substring(1, name.IndexOf('>') - 1);
						}
						if (seen.Add(name))
						{
							list.Add(new NamedField { Name = name, Field = f });
						}
					}
				}
				// Collected most derived first (so the derived one of two same-named fields wins);
				// written base first.
				return System.Linq.Enumerable.ToArray(
					System.Linq.Enumerable.OrderBy(list, f => Depth(f.Field.DeclaringType)));
			});
		}

		static int Depth(Type t)
		{
			int d = 0;
			for (; t != null; t = t.BaseType)
			{
				d++;
			}
			return d;
		}
	}
}
