using System;

/// <summary>
/// The stats a card's info popup can show; each card's VisibleStats lists the ones it shows.
/// </summary>
[Serializable]
public enum CardStat
{
	Attack,
	AttackCooldown,
	WallDamage,
	HitPoints,
	MoveSpeed,
	Radius,
	Duration1,
	Duration2,
	SpawnedBrickLevel
}
