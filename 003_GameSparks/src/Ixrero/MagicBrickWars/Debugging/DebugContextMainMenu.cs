/*
 * Main debug screen. Each GUI pass reads every GlobalConfig.Debug toggle, draws it as an ON/OFF
 * button and writes the result back. Buttons then lead to the tutorial, environment and collapsed
 * screens.
 */
using System;
using UnityEngine;

namespace Ixrero.MagicBrickWars.Debugging
{
	public class DebugContextMainMenu : DebugMenuContext
	{
		public DebugContextMainMenu()
		{
		}

		/// <summary>
		/// Draws a button-styled toggle whose label shows its state, e.g. "God Units [ON]", and
		/// returns the state after any click.
		/// </summary>
		public static bool ToggleButton(bool var, string name)
		{
			return UnityEngine.GUILayout.Toggle(var, name + (var ? " [ON]" : " [OFF]"), "Button");
		}

		public override DebugMenuContext Perform()
		{
			DebugMenuContext result = null;
			GUILayout.BeginVertical("box");
			{
				GlobalConfig.Debug.EnableAIUnits = ToggleButton(GlobalConfig.Debug.EnableAIUnits, "AI Play Units");
				GlobalConfig.Debug.EnableAIBlocks = ToggleButton(GlobalConfig.Debug.EnableAIBlocks, "AI Play Blocks");
				GlobalConfig.Debug.AllowPlacingEnemyUnits = ToggleButton(GlobalConfig.Debug.AllowPlacingEnemyUnits, "Place enemy units");
				GlobalConfig.Debug.AllowPlacingEnemyBlocks = ToggleButton(GlobalConfig.Debug.AllowPlacingEnemyBlocks, "Place enemy blocks");
				GlobalConfig.Debug.GodUnits = ToggleButton(GlobalConfig.Debug.GodUnits, "God Units");
				GlobalConfig.Debug.DisableEndGame = ToggleButton(GlobalConfig.Debug.DisableEndGame, "Disable Game End");
				GlobalConfig.Debug.InstantBlocks = ToggleButton(GlobalConfig.Debug.InstantBlocks, "Instant Blocks");
				GlobalConfig.Debug.InstantUnits = ToggleButton(GlobalConfig.Debug.InstantUnits, "Instant Units");
				GlobalConfig.Debug.PauseUnits = ToggleButton(GlobalConfig.Debug.PauseUnits, "Pause Units");
				GlobalConfig.Debug.ShowHUDTop = ToggleButton(GlobalConfig.Debug.ShowHUDTop, "Show HUD Top");
				GlobalConfig.Debug.ShowHUDBottom = ToggleButton(GlobalConfig.Debug.ShowHUDBottom, "Show HUD Bottom");
				GlobalConfig.Debug.ShowHUDPopups = ToggleButton(GlobalConfig.Debug.ShowHUDPopups, "Show HUD Popups");
				GUILayout.Label("Simulation Time Scale:");
				// The slider spans 0 to 2, so the simulation can be stopped or run at up to double
				// speed.
				GlobalConfig.Debug.SimulationTimeScale = GUILayout.HorizontalSlider(GlobalConfig.Debug.SimulationTimeScale, 0f, 2f);
				// Applied on every GUI pass while this screen shows, so any other change to
				// Time.timeScale is overwritten meanwhile.
				UnityEngine.Time.timeScale = GlobalConfig.Debug.SimulationTimeScale;

				GlobalConfig.Debug.EchoConnectionLogToConsole = ToggleButton(GlobalConfig.Debug.EchoConnectionLogToConsole, "Echo Connection Log");

				// When no button is pressed the result stays null and this screen remains.
				if (GUILayout.Button("Tutorials"))
				{
					result = new DebugMenuTutorialContext();
				}
				if (GUILayout.Button("Environment"))
				{
					result = new DebugMenuEnvironmentContext();
				}
				if (GUILayout.Button("Back"))
				{
					result = new DebugContextMain();
				}
			}
			GUILayout.EndVertical();
			return result;
		}
	}
}
