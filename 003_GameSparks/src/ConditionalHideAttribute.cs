using System;
using UnityEngine;

/// <summary>
/// Use [ConditionalHide("boolean")] to HIDE a property IN THE INSPECTOR based on the input field or property
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Struct, Inherited = true, AllowMultiple = false)]
public class ConditionalHideAttribute : PropertyAttribute
{
    public bool HideInInspector = false;
    public string ConditionalSourceField = string.Empty;

    public ConditionalHideAttribute(string conditionalSource)
    {
        this.ConditionalSourceField = conditionalSource;
        // Defaults to not hiding.
        this.HideInInspector = false;
    }

    public ConditionalHideAttribute(string conditionalSource, bool hide)
    {
        this.ConditionalSourceField = conditionalSource;
        this.HideInInspector = hide;
    }
}
