// Stand-in for the Tiny-JSON library (namespace Tiny): the mapper, JsonMapper.GetDecoder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Tiny
{
	/// <summary>
	/// Maps a tree from JsonParser.ParseValue back onto a type: objects and structs field by field
	/// (by the names Json.Encode writes; unknown keys are ignored), arrays, List&lt;T&gt; and other
	/// generic lists, Dictionary&lt;string, T&gt;, Guid, DateTime, enums (number or name),
	/// nullables and primitives. A field of type object receives the parsed tree as it is.
	/// </summary>
	public static class JsonMapper
	{
		public static Func<Type, object, object> GetDecoder(Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException(nameof(type), "JsonMapper.GetDecoder: type not found");
			}
			return Decode;
		}

		public static T Decode<T>(object json)
		{
			return (T)Decode(typeof(T), json);
		}

		public static object Decode(Type type, object json)
		{
			if (json == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type == typeof(object) || type.IsInstanceOfType(json) && !(json is IList) && !(json is IDictionary))
			{
				return json;
			}

			var underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
			{
				return Decode(underlying, json);
			}
			if (type.IsEnum)
			{
				return json is string name
					? Enum.Parse(type, name, true)
					: Enum.ToObject(type, Convert.ToInt64(json, CultureInfo.InvariantCulture));
			}
			if (type == typeof(Guid))
			{
				return Guid.Parse((string)json);
			}
			if (type == typeof(DateTime))
			{
				return DateTime.Parse((string)json, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
			if (type == typeof(char))
			{
				var s = (string)json;
				return s.Length > 0 ? s[0] : '\0';
			}
			if (type.IsPrimitive || type == typeof(decimal) || type == typeof(string))
			{
				return Convert.ChangeType(json, type, CultureInfo.InvariantCulture);
			}

			if (json is List<object> items)
			{
				return DecodeList(type, items);
			}
			if (json is Dictionary<string, object> dict)
			{
				return DecodeObject(type, dict);
			}
			throw new InvalidCastException("JsonMapper: cannot map " + json.GetType().Name + " to " + type.FullName);
		}

		static object DecodeList(Type type, List<object> items)
		{
			if (type.IsArray)
			{
				var elementType = type.GetElementType();
				var array = Array.CreateInstance(elementType, items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					array.SetValue(Decode(elementType, items[i]), i);
				}
				return array;
			}

			Type itemType = typeof(object);
			var listType = type;
			if (type.IsGenericType)
			{
				itemType = type.GetGenericArguments()[0];
				if (type.IsInterface)
				{
					listType = typeof(List<>).MakeGenericType(itemType);
				}
			}
			else if (type.IsInterface)
			{
				listType = typeof(List<object>);
			}

			var list = (IList)Activator.CreateInstance(listType);
			foreach (var item in items)
			{
				list.Add(Decode(itemType, item));
			}
			return list;
		}

		static object DecodeObject(Type type, Dictionary<string, object> dict)
		{
			if (typeof(IDictionary).IsAssignableFrom(type) || type.IsInterface)
			{
				var args = type.IsGenericType ? type.GetGenericArguments() : new[] { typeof(string), typeof(object) };
				var dictType = type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(args) : type;
				var result = (IDictionary)Activator.CreateInstance(dictType);
				foreach (var pair in dict)
				{
					result[Decode(args[0], pair.Key)] = Decode(args[1], pair.Value);
				}
				return result;
			}

			const BindingFlags anyCtor = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			object obj = type.IsValueType || type.GetConstructor(anyCtor, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: RuntimeHelpers.GetUninitializedObject(type);
			foreach (var field in Json.FieldsOf(type))
			{
				if (dict.TryGetValue(field.Name, out object value))
				{
					// Setting a field on a boxed struct changes the box, which is what is returned.
					field.Field.SetValue(obj, Decode(field.Field.FieldType, value));
				}
			}
			return obj;
		}
	}
}
