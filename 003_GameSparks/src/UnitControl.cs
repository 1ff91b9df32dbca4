using UnityEngine;
using System;
using FixMath.NET;

/// <summary>
/// Scene-level holder of shared unit prefabs, visual settings, spawn curves, sounds and effects,
/// reached through s_Instance.
/// </summary>
public class UnitControl : MonoBehaviour
{
    /// <summary>
    /// Per-unit placement rules; the serialized defaults allow own side, blocks and empty cells but
    /// not the enemy side.
    /// </summary>
    [Serializable]
    public class UnitPlacementOptions
    {
        public bool m_CanPlaceOnOwnSide = true;
        public bool m_CanPlaceOnEnemySide;
        public bool m_PutPlacementIndicatorOnTopOfBlocks = true;
        public bool m_CanPlaceOnBlocks = true;
        public bool m_CanPlaceOnCellWithoutBlock = true;
        public bool m_PlaceInHorzCentreOnly;
        public bool m_IgnoreUnitQueue;
    }

    [Header("GameObject Links")]
	public GameObject m_HealthBarPrefab;  // for spawning units
	public GameObject m_UnitSpawnParticleEffect;  // for spawning units
	public GameObject m_DeathEffect;  // for when units die
		
	[Header("Unit Visual Settings")]
	[Tooltip("Units will be tilted this many degrees to better face the camera")]
	public float m_TiltUnitsAmount;
	[Tooltip("Enemy units will flash this colour when hurt")]
	public Color m_RemotePlayerHurtFlashColour;
	[Tooltip("Friendly units will flash this colour when hurt")]
	public Color m_LocalPlayerHurtFlashColour;


	[Header("Spawn Animation")]
	public AnimationCurve m_UnitFallHeightCurve;
	public AnimationCurve m_UnitFallXZCurve;
	public AnimationCurve m_UnitFallYCurve;
	
	[Space]
	[Header("Audio")]
    public ISound m_DefaultActivateSound; // plays when a unit placed
	public ISound m_DefaultHurtSound; // plays when unit hurt
	public ISound m_DefaultDeathSound; // plays when unit killed
	public ISound m_DefaultRunSound; // plays continually when unit is in state Run

	[Header( "Particle Effects")]
	public GameObject m_FriendlyUnitScoreEffect;  // goes off when a friendly unit reaches behind an enemy stack
	public GameObject m_EnemyUnitScoreEffect;  // goes off when an enemy unit reaches behind a friendly stack

	static UnitControl _Instance;

	/// <summary>
	/// Finds the first UnitControl in the scene on first access and caches it; returns null if none
	/// exists, and searches again on each call until one does.
	/// </summary>
	public static UnitControl s_Instance
 	{
		get
		{	// locate and store a reference to UnitControl only if we dont have one already
			if (_Instance == null)
				_Instance = FindObjectOfType<UnitControl>();
			return _Instance;
		}
	}
 
}
