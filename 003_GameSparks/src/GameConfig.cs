/*
 * Wraps the game table for match code. The time, mana and speed values are converted to Fix64
 * once, in the constructor. The int values are read from the table on every access.
 */
using FixMath.NET;
using UnityEngine;
using BrickWars;

public class GameConfig
{
	private GameTable m_GameParams;

	public GameConfig(GameTable gameTable)
	{
		m_GameParams = gameTable;

		GameTime = (Fix64)m_GameParams.GameData.game_time;
		RushPeriodTime = (Fix64)m_GameParams.GameData.rush_period_time;
		RushRechargeSpeedMultiplier = (Fix64)m_GameParams.GameData.rush_recharge_speed_multiplier;
		StartingMana = (Fix64)m_GameParams.GameData.starting_mana;
		MaxMana = (Fix64)m_GameParams.GameData.max_mana;
		// Assigned without the explicit Fix64 cast the neighbouring fields use.
		BaseUnitMoveSpeed = m_GameParams.GameData.base_unit_move_speed_fixed;
        // FormationTime is filled from block_recharge_time.
        FormationTime = (Fix64)m_GameParams.GameData.block_recharge_time;
		ManaRechargeRate = (Fix64)m_GameParams.GameData.mana_recharge_time;
	}

	public Fix64 GameTime { get; private set; }
	public Fix64 RushPeriodTime { get; private set; }
	public Fix64 RushRechargeSpeedMultiplier { get; private set; }
	public Fix64 StartingMana { get; private set; }
	public Fix64 MaxMana { get; private set; }
	public Fix64 BaseUnitMoveSpeed { get; private set; }
    public Fix64 FormationTime { get; private set; }
    public Fix64 ManaRechargeRate { get; private set; }

    // Ints
    public int StartingPlayerHitPoints { get { return m_GameParams.GameData.starting_player_hit_points; } }

	public int SpecialBrickChestProgression { get { return m_GameParams.GameData.special_brick_chest_progression; } }
	public int[] SpecialBlockSchedule	{ get { return m_GameParams.GameData.special_block_schedule; } }
}
