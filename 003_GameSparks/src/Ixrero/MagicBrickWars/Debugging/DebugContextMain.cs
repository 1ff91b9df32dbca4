/*
 * Collapsed debug menu: draws one Debug button and returns the main menu screen when it is
 * clicked, otherwise null.
 */
using UnityEngine;

namespace Ixrero.MagicBrickWars.Debugging
{
	public class DebugContextMain : DebugMenuContext
	{
		public DebugContextMain()
		{
		}

		public override DebugMenuContext Perform()
		{
			DebugMenuContext result = null;
			GUILayout.BeginVertical("box");
			{
				if (GUILayout.Button("Debug"))
				{
					result = new DebugContextMainMenu();
				}
			}

			GUILayout.EndVertical();

			return result;
		}
	}
}
