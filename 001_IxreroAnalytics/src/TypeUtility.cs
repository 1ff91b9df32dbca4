/*
 * Reflection helpers that classify types for schema generation and validation, and that find every
 * AnalyticEventType-tagged class in the loaded assemblies. The numeric and bool checks look
 * through Nullable<T>, and the collection checks look at implemented interfaces, so callers can
 * test a field's declared type directly. FindEventTypes gathers candidates from the core assembly
 * and any assembly referencing it, then rejects repeated name and version pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UnityEngine;

namespace Ixrero.Analytics
{
    public static class TypeUtility
    {
        private static List<Type> m_systemTypes; // Cache the system types as it's a very slow call
        public static List<Type> SystemTypes
        {
            get 
            {
                if (m_systemTypes == null)
                {
                    // GetType() is called on the Assembly object itself, so the chain reaches the
                    // assembly that defines the runtime Assembly class and lists its exported
                    // types, not this library's. The list is built on first access and reused
                    // after that.
                    m_systemTypes = Assembly.GetExecutingAssembly().GetType().Module.Assembly.GetExportedTypes().ToList();
                }
                return m_systemTypes;
            }
        }

        /// <summary>
        /// Arrays give their element type and generic types their first argument: List&lt;int&gt;
        /// gives int and Dictionary&lt;string, int&gt; gives string. Anything else gives null.
        /// </summary>
        public static Type GetEnumeratedType(this Type type)
        {
            var elemType = type.GetElementType();
            if (elemType != null) return elemType;

            var genArgs = type.GetGenericArguments();
            if (genArgs.Length > 0) return genArgs[0];

            return null;
        }

        /// <summary>
        /// Nullable&lt;bool&gt; reports TypeCode Object, so it falls through to the unwrap branch
        /// and returns true.
        /// </summary>
        public static bool IsBoolType(Type type)
        {
            var typeCode = Type.GetTypeCode(type);
            if (typeCode == TypeCode.Boolean)
                return true;

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                return IsBoolType(Nullable.GetUnderlyingType(type));

            return false;
        }

        /// <summary>
        /// Enums report their underlying type's code, so an int-backed enum counts as an integer,
        /// and Nullable&lt;T&gt; is unwrapped recursively.
        /// </summary>
        public static bool IsIntegerType(Type type)
        {
            var typeCode = Type.GetTypeCode(type);
            switch (typeCode)
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return true;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                return IsIntegerType(Nullable.GetUnderlyingType(type));

            return false;
        }

        /// <summary>
        /// Double and decimal count as float types alongside float.
        /// </summary>
        public static bool IsFloatType(Type type)
        {
            var typeCode = Type.GetTypeCode(type);
            switch (typeCode)
            {
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                return IsFloatType(Nullable.GetUnderlyingType(type));

            return false;
        }

        public static bool IsNumericType(Type type)
        {
            return IsFloatType(type) || IsIntegerType(type);
        }

        /// <summary>
        /// Dictionaries are excluded first even though they are enumerable. A string returns true
        /// because it implements IEnumerable, so callers must test for string before calling this.
        /// </summary>
        public static bool IsArrayType(Type type)
        {
            if (IsDictionaryType(type))
                return false;

            if (type.GetInterface("IEnumerable") != null || type.IsArray)
                return true;

            return false;
        }

        /// <summary>
        /// Matches the non-generic IDictionary interface by name, which Dictionary&lt;K,V&gt; and
        /// Hashtable implement.
        /// </summary>
        public static bool IsDictionaryType(Type type)
        {
            if (type.GetInterface("IDictionary") != null)
                return true;

            return false;
        }

        /// <summary>
        /// Throws after logging whenever a name and version pair repeats, so callers never receive
        /// a list that contains duplicates.
        /// </summary>
        public static List<Type> FindEventTypes()
        {
            // Scan assemblies, find and return types marked by EventType Attribute and ensure there are no duplicate events
            List<Type> types = new List<Type>();

            // Since dependencies may not have been discovered yet, check which AppDomain assemblies depend on the core assembly
            Assembly coreAssembly = typeof(AnalyticEventTypeAttribute).Assembly; // grab core assembly
            Assembly[] appDomainAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (int assemblyIdx = 0; assemblyIdx < appDomainAssemblies.Length; assemblyIdx++)
            {
                Assembly appDomainAssembly = appDomainAssemblies[assemblyIdx];
                // verify if assembly references the core assembly
                bool isCoreDependency = false;
                AssemblyName[] appDomainAssemblyReferences = appDomainAssembly.GetReferencedAssemblies();
                for (int refIdx = 0; refIdx < appDomainAssemblyReferences.Length; refIdx++)
                {
                    AssemblyName appDomainReference = appDomainAssemblyReferences[refIdx];
                    // Assemblies are compared by full name, which includes version and public key
                    // token, so a reference to a different build of the core assembly does not
                    // count.
                    if (appDomainReference.FullName == coreAssembly.FullName)
                    {
                        isCoreDependency = true;
                        break;
                    }
                }
                // An assembly does not list itself among its references, so the core assembly is
                // matched here, which brings its built-in events into the list.
                if (appDomainAssembly.FullName == coreAssembly.FullName)
                {
                    isCoreDependency = true;
                }

                if (isCoreDependency)
                {
                    // Iterate all types in the core dependant assembly and find those marked with AnalyticEventType attribute
                    Type[] appDomainTypes = appDomainAssembly.GetTypes();
                    for (int typeIdx = 0; typeIdx < appDomainTypes.Length; typeIdx++)
                    {
                        Type appDomainType = appDomainTypes[typeIdx];
                        if (GetAnalyticsAttribute(appDomainType) != null)
                        {
                            types.Add(appDomainType);
                        }
                    }
                }
            }

            if (!ValidateEventNames(types))
            {
                throw new Exception("Duplicate event names exist. See errors in log.");
            }

            return types;
        }

        /// <summary>
        /// Looks only at attributes declared on the type itself, not inherited ones, and returns
        /// the first match or null.
        /// </summary>
        private static System.Object GetAnalyticsAttribute(Type t)
        {
            object[] attributes = t.GetCustomAttributes(typeof(AnalyticEventTypeAttribute), inherit: false);
            if (attributes.Count() > 0)
                return attributes[0];
            else
                return null;
        }

        private static bool ValidateEventNames(List<Type> eventTypes)
        {
            // Check that there exists only a unique combination of name and version amongst event types
            List<string> nameVersionStrings = new List<string>();
            bool valid = true;
            foreach (Type type in eventTypes)
            {
                System.Object attrib = GetAnalyticsAttribute(type);
                // Name and Version are read by reflection, turned into strings and joined with no
                // separator, so SessionStart with version 1 gives "SessionStart1".
                string name = attrib.GetType().GetProperty("Name").GetValue(attrib, null).ToString();
                string version = attrib.GetType().GetProperty("Version").GetValue(attrib, null).ToString();

                string nameVersionStr = name + version;
                // Every duplicate is logged before returning, so one run reports all clashes
                // instead of stopping at the first.
                if (nameVersionStrings.Contains(nameVersionStr))
                {
                    Debug.LogError(string.Format("Duplicate event type found! ({0}) ", nameVersionStr) +
                        "Event type name + version must be unique and must not match a Standard Type implemented by the analytics system");
                    valid = false;
                }
                else
                {
                    nameVersionStrings.Add(nameVersionStr);
                }
            }

            return valid;
        }
    }
}
