/*
 * Enforces a maximum length on an analytics field: Validate rejects a string with too many
 * characters or a collection with too many items, and GenerateAttributeSchema reports the same
 * limit as a schema entry for the field's declared type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ixrero.Analytics
{
    public class AnalyticLengthAttribute : AnalyticsValidatorAttribute
    {
        private int m_maxLength;

        public AnalyticLengthAttribute(int length)
        {
            m_maxLength = length;
        }

        /// <summary>
        /// The limit is inclusive: with a limit of 3, "abc" passes and "abcd" throws because 4 &gt;
        /// 3. A null value takes the last branch and throws, as does any value that is neither a
        /// string nor an ICollection.
        /// </summary>
        public override void Validate(object obj)
        {
            if (obj is string)
            {
                string val = (string)obj;
                if (val.Length > m_maxLength)
                {
                    throw new System.FormatException("String length of " + val.Length + " is larger than max Length attribute setting of " + m_maxLength);
                }
            }
            else if (obj is ICollection)
            {
                ICollection collection = (ICollection)obj;
                if (collection.Count > m_maxLength)
                {
                    throw new System.FormatException("Collection count of " + collection.Count + " is larger than max Length attribute setting of " + m_maxLength);
                }
            }
            else
            {
                throw new System.FormatException("Length attribute applied to unsupported type");
            }
        }

        /// <summary>
        /// Returns maxItems for arrays and other enumerables, maxLength for strings, and an empty
        /// dictionary for any other type.
        /// </summary>
        public override Dictionary<string, object> GenerateAttributeSchema(Type type)
        {
            Dictionary<string, object> schema = new Dictionary<string, object>();
            // Strings implement IEnumerable, so they are excluded here and handled by the string
            // branch below.
            if ((type.GetInterface("IEnumerable") != null || type.IsArray) && type != typeof(string))
            {
                schema["maxItems"] = m_maxLength;
            }
            else if (type == typeof(string))
            {
                schema["maxLength"] = m_maxLength;
            }

            return schema;
        }
    }
}
