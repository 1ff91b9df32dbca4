/*
 * Copies an object graph by reflection so that a queued event cannot later be changed through the
 * caller's reference. Each object is shallow-copied with MemberwiseClone, then every non-primitive
 * instance field is replaced by a recursive clone of its value.
 */
using System;
using System.Reflection;

namespace Ixrero.Analytics
{
    public class DeepClone
    {
        static MethodInfo MemberwiseCloneMethod { get; set; } = GetMemberwiseCloneMethod();

        static MethodInfo GetMemberwiseCloneMethod()
        {
            var flags = BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            return typeof( Object ).GetMethod( "MemberwiseClone", flags );
        }

        public static T Clone< T >( T obj )
        {
            return (T) CloneObject(obj);
        }

        public static object CloneObject( object obj )
        {
            if ( obj == null )
            {
                return null;
            }

            // string is probably the only ICloneable object that we use, so just return the same value straight away
            if ( obj is string )
            {
                return obj;
            }

            // Anything implementing ICloneable, arrays included, is copied by its own Clone, and
            // its contents are not walked further.
            if ( obj is ICloneable )
            {
                return ( obj as ICloneable ).Clone();
            }

            var clone = MemberwiseCloneMethod.Invoke( obj, new object[] {} );
            
            if ( clone == null )
            {
                return null;
            }

            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var fields = clone.GetType().GetFields( flags );
            for( int i = 0; i < fields.Length; i++ )
            {
                // Primitive fields were already copied by MemberwiseClone. Other value types such
                // as structs or DateTime are boxed by GetValue, cloned, and written back.
                if ( fields[i].FieldType.IsValueType && fields[i].FieldType.IsPrimitive )
                {
                    continue;
                }

                fields[i].SetValue( clone, CloneObject( fields[i].GetValue( clone ) ) );
            }

            return clone;
        }
    }
}
