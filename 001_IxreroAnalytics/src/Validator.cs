/*
 * Walks an event object's public fields recursively, running each field's validator attributes and
 * descending into nested objects and collections. Each failure is rethrown inside a
 * FormatException that names the member or index, so the chain of inner exceptions records the
 * path to the bad value. For example, a failing price field on element 2 of an items list gives:
 * Validation failed!, then Member items is invalid!, then Index 2 is invalid!, then Member price
 * is invalid!.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Ixrero.Analytics
{
    public class Validator
    {
        public void Execute(object eventObject)
        {
            // Only the top-level type needs AnalyticEventTypeAttribute, and it must be declared on
            // the type itself, not inherited.
            if (System.Attribute.GetCustomAttributes(eventObject.GetType(), typeof(AnalyticEventTypeAttribute), false).Length == 0)
            {
                throw new ArgumentException("The event object is not attributed with AnalyticEventTypeAttribute");
            }

            // Shared across the whole walk so that each object is visited once, which stops cycles
            // between objects from recursing forever. Equality uses the objects' own Equals and
            // GetHashCode.
            HashSet<object> validatedSet = new HashSet<object>();
            try
            {
                ValidateObject(eventObject, validatedSet);
            }
            catch (Exception fmtException)
            {
                throw new System.FormatException("Validation failed!", fmtException);
            }
        }

        private void ValidateObject(object obj, HashSet<object> validatedSet)
        {
            if (validatedSet.Contains(obj))
            {
                return;
            }

            validatedSet.Add(obj);

            // Only public instance fields are checked, so properties and non-public fields are
            // ignored.
            var fields = obj.GetType().GetFields(SerializationUtils.AnalyticsBindingFlags);

            foreach (var field in fields)
            {
                object val = field.GetValue(obj);
                AnalyticsValidatorAttribute[] attributes = (AnalyticsValidatorAttribute[])field.GetCustomAttributes(typeof(AnalyticsValidatorAttribute), inherit: true);
                try
                {
                    ValidateMember(val, attributes, validatedSet);
                }
                catch (Exception fmtException)
                {
                    throw new System.FormatException("Member " + field.Name + " is invalid!", fmtException);
                }
            }
        }

        private void ValidateMember(object obj, AnalyticsValidatorAttribute[] attributes, HashSet<object> validatedSet)
        {
            // Validate any optional attributes on the member
            foreach (var attribute in attributes)
            {
                // Attributes run before the null check, so each one sees null values, and
                // Required, Length and Range all throw on null.
                attribute.Validate(obj);
            }

            if (obj == null)
            {
                return;
            }

            Type objectType = obj.GetType();

            // Dont validate these types
            if (obj is string || objectType.IsPrimitive)
            {
                return;
            }

            // Collections are checked element by element rather than through their own fields.
            if (obj is ICollection)
            {
                ValidateCollection((ICollection)obj, validatedSet);
                return;
            }

            // Other structs and classes are walked field by field through ValidateObject.
            if (objectType.IsValueType || objectType.IsClass)
            {
                ValidateObject(obj, validatedSet);
                return;
            }
        }

        private void ValidateCollection(ICollection collection, HashSet<object> validatedSet)
        {
            int index = 0;
            // Elements go straight to ValidateObject, so no validator attribute applies to an
            // element itself, only to the public fields of element objects.
            foreach (var elem in collection)
            {
                // Null elements are skipped before the index advances, so the reported index
                // counts only non-null elements.
                if (elem == null)
                {
                    continue;
                }

                Type elemType = elem.GetType();

                // Check if KeyValue Pair where we need to validate the value
                if (elemType.IsGenericType && elemType.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
                {
                    // For dictionary entries only the value is validated, and keys are not
                    // inspected.
                    object value = elemType.GetProperty("Value").GetValue(elem, null);
                    try
                    {
                        if (value != null)
                        {
                            ValidateObject(value, validatedSet);
                        }
                    }
                    catch (Exception fmtException)
                    {
                        throw new System.FormatException("Index " + index + " value is invalid!", fmtException);
                    }
                }
                else
                {
                    try
                    {
                        ValidateObject(elem, validatedSet);
                    }
                    catch (Exception fmtException)
                    {
                        throw new System.FormatException("Index " + index + " is invalid!", fmtException);
                    }
                }

                ++index;
            }
        }
    }
}
