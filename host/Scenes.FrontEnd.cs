using System;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	/// <summary>The front end's top panel and the frame's popups, and the parts the page builders share.</summary>
	internal static partial class Scenes
	{
		/// <summary>The top panel: level and XP (a button), coins and gems (buttons), as TopPanelController shows them.</summary>
		static partial void BuildTopPanel(GameObject topPanel)
		{
			var frame = topPanel.GetComponentInParent<MainFrameController>();
			var top = topPanel.AddComponent<TopPanelController>();
			var xp = PageParts.Button("XPButton", topPanel.transform, frame, "UI_OnXPPressed");
			top.m_ExpProgressBar = UI("XPBar", xp.transform, typeof(Image)).GetComponent<Image>();
			top.m_ExpString = PageParts.Text("XP", xp.transform);
			top.m_CurrentLevelString = PageParts.Text("Level", xp.transform);
			top.m_CoinsString = PageParts.Text("Coins", PageParts.Button("CoinsButton", topPanel.transform, frame, "UI_OnAddCoinsPressed").transform);
			top.m_GemsString = PageParts.Text("Gems", PageParts.Button("GemsButton", topPanel.transform, frame, "UI_OnAddGemsPressed").transform);

			var gems = PageParts.Popup("NotEnoughGemsPopup", frame.transform);
			PageParts.Text("Message", gems.m_Body.transform, "Not enough gems");
			PageParts.Button("OKButton", gems.m_Body.transform, gems, "OnDismiss");
			frame.m_NotEnoughGemsPopup = gems;
		}

		/// <summary>Objects the page builders make again and again, with the values their scenes hold.</summary>
		static class PageParts
		{
			/// <summary>A TextMeshPro label.</summary>
			internal static TextMeshProUGUI Text(string name, Transform parent, string text = "")
			{
				var label = UI(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
				label.text = text;
				return label;
			}

			/// <summary>A button whose onClick calls target.method (with the stored argument, if any), as the scene's persistent call does.</summary>
			internal static UnityEngine.UI.Button Button(string name, Transform parent, UnityEngine.Object target, string method, object argument = null, params Type[] components)
			{
				var button = UI(name, parent, typeof(Image), typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>();
				foreach (var c in components) button.gameObject.AddComponent(c);
				button.onClick.AddPersistentListener(target, method, argument);
				return button;
			}

			/// <summary>A button with its handler component T, whose onClick calls that component's method.</summary>
			internal static T Button<T>(string name, Transform parent, string method) where T : MonoBehaviour
			{
				var go = UI(name, parent, typeof(Image), typeof(UnityEngine.UI.Button), typeof(T));
				var handler = go.GetComponent<T>();
				go.GetComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(handler, method);
				return handler;
			}

			/// <summary>
			/// A popup, inactive until shown: PopupBase (and the given components) on a canvas group, a body that its
			/// "AnimateIn" tween scales up (then OnAnimateInComplete) and its "AnimateOut" tween scales down (then
			/// OnAnimateOutComplete, unless the popup's own animation ends it).
			/// </summary>
			internal static PopupBase Popup(string name, Transform parent, bool animateOut = true, params Type[] components)
			{
				var popup = ActivePopup(name, parent, animateOut, components);
				popup.gameObject.SetActive(false);
				return popup;
			}

			/// <summary>The same popup left active, as a scene holds those its screen hides in its own Start.</summary>
			internal static PopupBase ActivePopup(string name, Transform parent, bool animateOut = true, params Type[] components)
			{
				var go = UI(name, parent, typeof(CanvasGroup));
				foreach (var c in components) go.AddComponent(c);
				var popup = go.GetComponent<PopupBase>() ?? go.AddComponent<PopupBase>();
				popup.m_InitialAlpha = 1f;
				popup.m_Body = UI("Body", go.transform);
				Tween(popup.m_Body, "AnimateIn", Vector3.one, popup, "OnAnimateInComplete");
				Tween(popup.m_Body, "AnimateOut", Vector3.zero, animateOut ? popup : null, "OnAnimateOutComplete");
				return popup;
			}

			static void Tween(GameObject body, string id, Vector3 scale, UnityEngine.Object target, string onComplete)
			{
				var tween = Tween(body, DOTweenAnimationType.Scale, 0.2f, scale);
				tween.id = id;
				if (target != null) tween.onComplete.AddPersistentListener(target, onComplete);
			}

			/// <summary>A tween the code plays (not on its own), kept so that it can play again.</summary>
			internal static DOTweenAnimation Tween(GameObject target, DOTweenAnimationType type, float duration, Vector3 end)
			{
				var tween = target.AddComponent<DOTweenAnimation>();
				tween.animationType = type;
				tween.duration = duration;
				tween.endValueV3 = end;
				tween.autoPlay = false;
				tween.autoKill = false;
				return tween;
			}

			/// <summary>Makes the pointer events of a UI object call the target's handlers (EventTrigger entries).</summary>
			internal static void Trigger(GameObject go, MonoBehaviour target, params (EventTriggerType id, string method)[] entries)
			{
				var trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
				foreach (var (id, method) in entries)
				{
					var entry = new EventTrigger.Entry { eventID = id };
					entry.callback.AddPersistentListener(target, method);
					trigger.triggers.Add(entry);
				}
			}

			/// <summary>Stretches a UI object over its parent.</summary>
			internal static void Stretch(GameObject go)
			{
				var rect = (RectTransform)go.transform;
				rect.anchorMin = Vector2.zero;
				rect.anchorMax = Vector2.one;
				rect.sizeDelta = Vector2.zero;
			}

			/// <summary>A UI object at a place in its parent with a size.</summary>
			internal static GameObject Place(GameObject go, float x, float y, float width, float height)
			{
				go.transform.localPosition = new Vector3(x, y, 0);
				((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
				return go;
			}

			/// <summary>A page's body: the object the frame shows only while the page is in view.</summary>
			internal static Transform Body(GameObject root)
			{
				Stretch(root);
				var body = UI("Body", root.transform, typeof(CanvasGroup));
				Stretch(body);
				root.GetComponent<FrameContent>().m_BodyGameObject = body;
				return body.transform;
			}

			/// <summary>A prefab: objects that belong to no scene until instantiated.</summary>
			internal static GameObject Prefab(Func<GameObject> build)
			{
				return EngineLoop.Prefab(build);
			}
		}
	}
}
