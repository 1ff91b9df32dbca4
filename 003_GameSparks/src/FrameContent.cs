/*
 * Marks a canvas as one menu screen. Its inspector flags say whether the top panel, shelf and
 * background scene should show while it is active. Every frame it eases the alpha of its body's
 * CanvasGroup toward TargetAlpha, which other code sets. SetInputEnabled shows or hides the body
 * object.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class FrameContent : MonoBehaviour {
	
	[Tooltip("Should the top panel (XP, Coins, Gems...) be hidden when this screen is active")]
	public bool m_HideTopPanel;
	[Tooltip("Should the shelf (buttons on the bottom of the main screen) be hidden when this screen is active")]
	public bool m_HideShelf;
	[Tooltip("This GameObject will be enabled/disabled as this screens comes into/out of view")]
	public GameObject m_BodyGameObject;
	[Tooltip("Should be the background scene be shown when this frame is active?")]
	public bool m_ShowBackgroundScene = true;

	private CanvasGroup m_CanvasGroup;

	public float TargetAlpha { get; set; }

    // Use this for initialization
	void Awake() {
		TargetAlpha = 1.0f;
		// With no body object, or a body without a CanvasGroup, there is nothing to fade, so
		// Update does nothing.
		if (m_BodyGameObject != null) {
			m_CanvasGroup = m_BodyGameObject.GetComponent<CanvasGroup>();
		}
	}

	public void SetInputEnabled(bool enable) {
		// if we have a body game object, then SetInputEnabled just hides/shows that 
		// body game object
		if (m_BodyGameObject != null) {
			m_BodyGameObject.SetActive(enable);
		}
	}

    void Update() {
        if (m_CanvasGroup != null) {
            if (m_CanvasGroup.alpha != TargetAlpha)
            {
                // Each frame the gap to the target shrinks to 80 percent, e.g. from 0 toward 1:
                // 0.2, 0.36, 0.488. Once the gap is under 1/64 the alpha snaps exactly to the
                // target. The step is per frame, so fade time depends on frame rate.
                float dist = m_CanvasGroup.alpha - TargetAlpha;
                if (Mathf.Abs(dist) < (1 / 64.0f))
                    m_CanvasGroup.alpha = TargetAlpha;
                else
                    m_CanvasGroup.alpha = TargetAlpha + dist * 0.8f;
            }
        }
        if (m_CanvasGroup != null) {
            // This follows the target rather than the current alpha, so a screen fading in accepts
            // input at once.
            m_CanvasGroup.interactable = (TargetAlpha > 0.0f);
        }
    }
}
