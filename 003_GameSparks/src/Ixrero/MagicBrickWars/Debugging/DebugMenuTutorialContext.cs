/*
 * Debug screen for tutorials: one column resets them all and toggles skipping. The other shows a
 * button per tutorial name whose pressed state mirrors, and sets, that tutorial's completion in
 * TutorialManager.
 */
using UnityEngine;

namespace Ixrero.MagicBrickWars.Debugging
{
	public class DebugMenuTutorialContext : DebugMenuContext
	{
		/// <summary>
		/// Names passed as keys to TutorialManager's IsComplete and SetComplete.
		/// </summary>
		private static string[] m_tutorials =
		{
			"Battle Tutorial",
			"Brick Chest Tutorial",
			"Chest Tutorial 1",
			"Chest Tutorial 2",
			"Chest Fallback",
			"Free Chest Tutorial",
			"Level Up Tutorial",
			"Name Change Tutorial",
			"Swap Cards Tutorial"
		};

		public DebugMenuTutorialContext() { }

		public override DebugMenuContext Perform()
		{
			DebugMenuContext result = null;

			GUILayout.BeginHorizontal();
			{
				GUILayout.BeginVertical("Box");
				{
					if (GUILayout.Button("Reset Tutorials"))
					{
						TutorialManager.Instance.ResetAll();
					}

					TutorialManager.Instance.SkipAll = DebugContextMainMenu.ToggleButton(TutorialManager.Instance.SkipAll, "Skip tutorials");

					if (GUILayout.Button("Back"))
					{
						result = new DebugContextMainMenu();
					}
				}
				GUILayout.EndVertical();

				GUILayout.BeginVertical("Box");
				{
					foreach (var tut in m_tutorials)
					{
						var isComplete = TutorialManager.Instance.IsComplete(tut);
						var isNewComplete = GUILayout.Toggle(isComplete, tut, "Button");

						// Writes only when the user flips a button, not on every GUI pass.
						if (isNewComplete != isComplete)
						{
							TutorialManager.Instance.SetComplete(tut, isNewComplete);
						}
					}
				}
				GUILayout.EndVertical();
			}
			GUILayout.EndHorizontal();

			return result;
		}
	}
}
