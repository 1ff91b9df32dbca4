// Stand-in for the MNPopup native dialog plug-in (global class MNPopup), as the backend's error and
// update popups call it: new MNPopup(title, message), AddAction(buttonTitle, callback),
// AddDismissListener(callback), Show().
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A native dialog with no screen: Show logs "[Popup] title: message [buttons]" and keeps the
/// dialog as the one on screen, so the host (or a test) can press a button or dismiss it later.
/// Pressing a button runs that button's callback, dismissing runs the dismiss listeners; either
/// closes the dialog.
/// </summary>
public class MNPopup
{
	static readonly object s_Lock = new object();
	static MNPopup s_Shown;

	readonly List<KeyValuePair<string, Action>> m_Actions = new List<KeyValuePair<string, Action>>();
	readonly List<Action> m_DismissListeners = new List<Action>();

	public MNPopup(string title, string message)
	{
		Title = title;
		Message = message;
	}

	internal string Title { get; private set; }
	internal string Message { get; private set; }

	internal IList<string> ButtonTitles
	{
		get { return m_Actions.ConvertAll(a => a.Key); }
	}

	/// <summary>The dialog on screen, or null when none is.</summary>
	internal static MNPopup Shown
	{
		get { lock (s_Lock) { return s_Shown; } }
	}

	public void AddAction(string title, Action callback)
	{
		m_Actions.Add(new KeyValuePair<string, Action>(title, callback));
	}

	public void AddDismissListener(Action callback)
	{
		m_DismissListeners.Add(callback);
	}

	public void Show()
	{
		lock (s_Lock)
		{
			s_Shown = this;
		}
		Debug.Log("[Popup] " + Title + ": " + Message + " [" + string.Join(", ", ButtonTitles) + "]");
	}

	/// <summary>Presses the on-screen dialog's button with this title; false when there is none.</summary>
	internal static bool Press(string buttonTitle)
	{
		MNPopup popup = Close();
		if (popup != null)
		{
			foreach (KeyValuePair<string, Action> action in popup.m_Actions)
			{
				if (string.Equals(action.Key, buttonTitle, StringComparison.OrdinalIgnoreCase))
				{
					Debug.Log("[Popup] pressed " + action.Key);
					action.Value?.Invoke();
					return true;
				}
			}
			Reopen(popup);
		}
		return false;
	}

	/// <summary>Dismisses the on-screen dialog (as the back button would); false when there is none.</summary>
	internal static bool Dismiss()
	{
		MNPopup popup = Close();
		if (popup == null)
		{
			return false;
		}
		Debug.Log("[Popup] dismissed");
		foreach (Action listener in popup.m_DismissListeners)
		{
			listener?.Invoke();
		}
		return true;
	}

	static MNPopup Close()
	{
		lock (s_Lock)
		{
			MNPopup popup = s_Shown;
			s_Shown = null;
			return popup;
		}
	}

	static void Reopen(MNPopup popup)
	{
		lock (s_Lock)
		{
			if (s_Shown == null)
			{
				s_Shown = popup;
			}
		}
	}
}
