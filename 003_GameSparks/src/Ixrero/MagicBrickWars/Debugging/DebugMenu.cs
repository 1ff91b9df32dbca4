/*
 * Persistent IMGUI debug overlay that holds the current DebugMenuContext, draws it in each OnGUI
 * and switches to whatever screen it returns. Pressing Tab (ignored while SmartConsole is open)
 * toggles visibility, as does ending three touches together.
 */
using UnityEngine;

namespace Ixrero.MagicBrickWars.Debugging
{
	public class DebugMenu : UnityEngine.MonoBehaviour
	{
		void Awake()
		{
			m_Enabled = true;
			transform.SetParent(null);
			DontDestroyOnLoad(gameObject);
		}

		void Update()
		{
			if (!SmartConsole.IsOpen() && UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Tab))
			{
				m_Enabled = !m_Enabled;
			}

			if(UnityEngine.Input.touches.Length == 3)	// 3 touches, toggle menu
			{
				var allTouchesEnded = true;
				foreach (var touch in UnityEngine.Input.touches)
				{
					if (touch.phase != TouchPhase.Ended)	// test all touches ended
					{
						allTouchesEnded = false;
						break;
					}
				}

				if (allTouchesEnded)	// only accept when all touches ended
				{
					m_Enabled = !m_Enabled;
				}
			}
		}

		public void OnGUI()
		{
			if (!m_Enabled)
				return;

			if (SmartConsole.IsOpen())
				return;

			var screenShortSide = UnityEngine.Mathf.Min(UnityEngine.Screen.width, UnityEngine.Screen.height);
			// Font size and slider height are 5% of the shorter screen side, e.g. 54 pixels on a
			// 1080x1920 screen.
			var fontSize = (int)UnityEngine.Mathf.Floor(screenShortSide * 0.05f);
			var sliderSize = (int)UnityEngine.Mathf.Floor(screenShortSide * 0.05f);

			UnityEngine.GUI.skin.label.fontSize = fontSize;
			UnityEngine.GUI.skin.button.fontSize = fontSize;
			UnityEngine.GUI.skin.horizontalSlider.fixedHeight = sliderSize;
			UnityEngine.GUI.skin.horizontalSliderThumb.fixedHeight = sliderSize;

			// A non-null result becomes the screen drawn on the next GUI pass.
			DebugMenuContext nextContext = m_currentContext.Perform();
			if(nextContext != null)
			{
				m_currentContext = nextContext;
			}
		}

		private bool m_Enabled;
		private DebugMenuContext m_currentContext = new DebugContextMain();
	}
}
