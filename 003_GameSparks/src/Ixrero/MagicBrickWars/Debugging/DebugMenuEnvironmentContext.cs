/*
 * Debug screen whose Preview button calls ForcedStaging.Enable and Live calls Disable; its label
 * says a restart applies the change. Back returns to the main debug screen.
 */
using UnityEngine;

namespace Ixrero.MagicBrickWars.Debugging
{
	public class DebugMenuEnvironmentContext : DebugMenuContext
	{
		public DebugMenuEnvironmentContext() { }

		public override DebugMenuContext Perform()
		{
			DebugMenuContext result = null;

			GUILayout.BeginHorizontal();
			{
				GUILayout.BeginVertical("Box");
				{
					GUILayout.Label("Restart app to apply change");

					if (GUILayout.Button("Preview"))
					{
						ForcedStaging.Enable();
					}

					if (GUILayout.Button("Live"))
					{
						ForcedStaging.Disable();
					}

					if (GUILayout.Button("Back"))
					{
						result = new DebugContextMainMenu();
					}
				}
				GUILayout.EndVertical();
			}
			GUILayout.EndHorizontal();

			return result;
		}
	}
}
