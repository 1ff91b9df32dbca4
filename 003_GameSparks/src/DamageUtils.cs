/*
 * Scales incoming damage by elemental resistance. A Resistance record holds Fire, Ice and Poison
 * resist values, and each property turns one of them into a multiplier of one minus the value
 * clamped to 0..1. AdjustDamageAmount picks the multiplier that matches the damage type.
 */
using FixMath.NET;
using System;
using UnityEngine;

public class DamageUtils {

	public enum Type
	{
		Generic,
		Fire,
		Ice,
		Poison
	}

	[Serializable]
	public class Resistance
	{
		[Tooltip("How resistant this thing is to Fire damage.")]
		[Range(0,1)]
		public Fix64 m_FireResist = Fix64.Zero;
		[Tooltip("How resistant this thing is to Ice damage.")]
		[Range(0,1)]
		public Fix64 m_IceResist = Fix64.Zero;
		[Tooltip("How resistant this thing is to Poison damage.")]
		[Range(0,1)]
		public Fix64 m_PoisonResist = Fix64.Zero;

		public Fix64 FireResistMultiplier 
		{
			get
			{
				// Clamping keeps the multiplier within 0..1 even if a value outside the inspector
				// range is stored; resist 0.25 gives 0.75, and resist 1.5 gives 0.
				return Fix64.One - MathFixed.Clamp01(m_FireResist);
			}
		}

		public Fix64 IceResistMultiplier 
		{
			get
			{
				return Fix64.One - MathFixed.Clamp01(m_IceResist);
			}
		}

		public Fix64 PoisonResistMultiplier 
		{
			get
			{
				return Fix64.One - MathFixed.Clamp01(m_PoisonResist);
			}
		}
	}

	public static Fix64 AdjustDamageAmount(Fix64 baseDamage, Type baseDamageType, Resistance damageResistance)
	{
		Fix64 result = baseDamage;
		// Generic damage, or any other type with no case, passes through unchanged.
		switch(baseDamageType)
		{
			case Type.Fire:
				result *= damageResistance.FireResistMultiplier; 
				break;
			case Type.Ice:
				result *= damageResistance.IceResistMultiplier; 
				break;	
			case Type.Poison:
				result *= damageResistance.PoisonResistMultiplier; 
				break;	
		}

		return result;
	}

}
