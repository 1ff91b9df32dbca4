using System;
using System.IO;
using UnityEngine;

namespace Ixrero.Analytics
{
	using Tiny;

	/// <summary>
	/// Layout: the full type name, then the JSON, each as a length-prefixed BinaryWriter string.
	/// </summary>
	public static class EventSerializer
	{
		public static byte[] Serialize< T >( T eventInfo )
		{
			var ms = new MemoryStream();
			var bw = new BinaryWriter( ms );
			
			var typeString = eventInfo.GetType().FullName;
			bw.Write( typeString );
			
			var encoded = Tiny.Json.Encode( eventInfo, false );
			bw.Write( encoded );
			
			return ms.ToArray();
		}

		public static object Deserialize( byte[] data )
		{
			var ms = new MemoryStream( data, false );
			var br = new BinaryReader( ms );
			
			var typeString = br.ReadString();
			var encoded = br.ReadString();

			// A type outside the calling assembly and mscorlib needs its assembly-qualified name
			// here; otherwise GetType returns null and the loaded assemblies are searched.
			Type type = System.Type.GetType(typeString);
			if (type == null)
			{
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					type = assembly.GetType(typeString);
					if (type != null)
						break;
				}
			}

			var jsonValue = JsonParser.ParseValue(encoded);
			var decoder = JsonMapper.GetDecoder(type);
			return decoder(type, jsonValue);
		}
	}
}
