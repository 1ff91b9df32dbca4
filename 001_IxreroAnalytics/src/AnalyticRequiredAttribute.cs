/*
 * Marks a field that must not be null, so an empty string or collection passes.
 * GenerateAttributeSchema returns null rather than an empty dictionary.
 */
using System;
using System.Collections.Generic;

namespace Ixrero.Analytics
{
    public class AnalyticRequiredAttribute : AnalyticsValidatorAttribute
    {
        public override void Validate(object obj)
        {
            if (obj == null)
            {
                throw new System.FormatException("Required field not set");
            }
        }

        public override Dictionary<string, object> GenerateAttributeSchema(Type type = null)
        {
            return null;
        }
    }
}
