/*
 * Restricts a numeric analytics field to an inclusive range whose bounds are stored boxed as
 * either int or float. Validate uses those boxed bounds to require that the value's type match
 * theirs, and GenerateAttributeSchema publishes them as minimum and maximum.
 */
using System;
using System.Collections.Generic;

namespace Ixrero.Analytics
{
    public class AnalyticRangeAttribute : AnalyticsValidatorAttribute
    {
        /// <summary>
        /// Holds a boxed int or float depending on which constructor ran, and m_max always has the
        /// same type.
        /// </summary>
        private object m_min;
        private object m_max;

        public AnalyticRangeAttribute(int min, int max)
        {
            m_min = min;
            m_max = max;
        }

        public AnalyticRangeAttribute(float min, float max)
        {
            m_min = min;
            m_max = max;
        }

        /// <summary>
        /// Bounds are inclusive: with Range(1, 10), the values 1 and 10 pass and 11 throws "Integer
        /// value 11 out of range (1,10)". Null values, int/float mismatches and any other type,
        /// such as double or long, also throw.
        /// </summary>
        public override void Validate(object obj)
        {
            if (obj == null)
            {
                throw new System.FormatException("Range restriction cannot be applied to null value");
            }

            if (obj is int)
            {
                if (m_min is float)
                {
                    throw new System.FormatException("Object is an int but min is a float");
                }
                int intValue = (int)obj;
                int minvalue = (int)m_min;
                int maxvalue = (int)m_max;
                if (intValue < minvalue || intValue > maxvalue)
                {
                    throw new System.FormatException("Integer value " + intValue + " out of range (" + minvalue + "," + maxvalue + ")");
                }
            }
            else if (obj is float)
            {
                if (m_min is int)
                {
                    throw new System.FormatException("Object is a float but min is an int");
                }

                float floatValue = (float)obj;
                float minvalue = (float)m_min;
                float maxvalue = (float)m_max;
                if (floatValue < minvalue || floatValue > maxvalue)
                {
                    throw new System.FormatException("Float value " + floatValue + " out of range (" + minvalue + "," + maxvalue + ")");
                }
            }
            else
            {
                throw new System.FormatException("Range attribute does not support this type");
            }
        }

        /// <summary>
        /// Any numeric type, including nullable ones, gets the stored bounds, and other types get
        /// an empty dictionary.
        /// </summary>
        public override Dictionary<string, object> GenerateAttributeSchema(Type type)
        {
            Dictionary<string, object> schema = new Dictionary<string, object>();
            if (TypeUtility.IsNumericType(type))
            {
                schema["minimum"] = m_min;
                schema["maximum"] = m_max;
            }

            return schema;
        }
    }
}
