/*
 * Holds one board square's grid coordinates, owner, zone type, block, and the colliders and cast
 * disablers standing in it. It also tests whether a point lies inside the square in the x-z plane.
 */
using UnityEngine;
using System;
using GameSparks.Core;
using System.Collections.Generic;
using FixMath.NET;

[RequireComponent(typeof(FixedTransform))]
public class BoardCell : MonoBehaviour {
	public enum Type {
		Player,
		NoMansLand,
		EndZone
	}
	public FixedTransform m_FixedTransform;
	public FixedTransform FixedTransform {
		get {
			if (m_FixedTransform == null) {
				m_FixedTransform = GetComponent<FixedTransform>();
			}
			return m_FixedTransform;
		}
	}
	public int m_Owner;
	public Type m_Type;
	public Block m_Block;
	public int m_CellX = -1;
	public int m_CellZ = -1;
	public List<DisableCastInCell> m_CastDisablers = new List<DisableCastInCell>();
	public List<IFixedCollider> m_Objects = new List<IFixedCollider>();
	/// <summary>
	/// Compares only x and z against half of GameBoard's m_CellSize, using strict bounds. End zones
	/// shrink that half-size to a tenth: size 1 gives ±0.5, or ±0.05 in an end zone.
	/// </summary>
	public bool Contains(FixVector3 pos) {
		FixVector3 position = m_FixedTransform.m_Position;    // Position of board cell
		FixVector3 vector3 = pos - position;
		Fix64 val = GameBoard.s_Instance.m_CellSize / (Fix64)2;
		if (m_Type == Type.EndZone) {
			val *= ((Fix64)0.1f);
		}
		if (vector3.x > -val && vector3.x < val &&
			vector3.z > -val && vector3.z < val) {
			return true;
		}
		return false;
	}
}
