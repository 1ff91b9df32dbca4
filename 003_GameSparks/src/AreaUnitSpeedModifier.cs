using UnityEngine;
using FixMath.NET;

/// <summary>
/// Speed modifier for Units that are within a collider
/// </summary>
[AddComponentMenu("Game Components/Area Unit Speed Modifier")]
public class AreaUnitSpeedModifier : MonoBehaviour
{
    /// <summary>
    /// A value of 1 leaves speed unchanged, 0.5 halves it and 0 stops units; OnValidate only clamps
    /// below, the Range attribute caps the slider at 2.
    /// </summary>
    [Tooltip("Units speed will be multipled by this value when in contact with this area")]
    [Header("Speed")]
    [Range(0, 2)]
    public Fix64 m_SpeedModifier;

    void OnValidate()
    {
        m_SpeedModifier = MathFixed.Max(Fix64.Zero, m_SpeedModifier);
    }
}
