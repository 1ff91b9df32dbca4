/*
 * Shows and dismisses a popup with DOTween animations. ShowPopup resets alpha, scale and
 * interactability, activates the object, plays AnimateIn and notifies MainFrameController and
 * listeners. OnDismiss plays AnimateOut once and notifies them too. OnAnimateInComplete and
 * OnAnimateOutComplete finish each half, either re-enabling input or deactivating the object.
 * m_IsClosing links the two halves by blocking repeat dismissals until Disable clears it.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class PopupBase : MonoBehaviour
{
    [Header("GameObject Links")]
    [Tooltip("This is the background component which covers the area outside of the popup")]
    public GameObject m_ScreenOverlay;

    [Tooltip("The body of the popup. This will be scaled to 0,0 on init")]
    public GameObject m_Body;

    public CanvasGroup m_canvasGroup;

    public float m_InitialAlpha;

    [Tooltip("The sound to play when the popup is shown")]
    public ISound m_OnShowSound;

    [Tooltip("The sound to play when the popup is dismissed")]
    public ISound m_OnDismissSound;

    [Tooltip("Does this popup cover the whole screen? If so, the main frame will be disabled while the popup is active")]
    public bool m_IsFullScreen;

    [Tooltip("Should the top bar be shown while this popup is active?")]
    public bool m_ShowTopBar = true;

    [Tooltip("Should the shelf be shown while this popup is active?")]
    public bool m_ShowShelf = true;

    [Tooltip("Should the background scene be visible while this popup is active?")]
    public bool m_ShowBackgroundScene = true;

    public Vector2 m_InitialScale = Vector2.zero;


    /// <summary>
    /// Set by OnDismiss and cleared only in Disable, so any dismiss between the start of AnimateOut
    /// and deactivation is ignored.
    /// </summary>
    bool m_IsClosing;

    public event Action OnClosed;
    public event Action OnOpened;

    public event Action OnAnimateInCompleted;
    public event Action OnAnimateOutCompleted;

    public void ShowPopup()
    {
        // Falls back to a CanvasGroup on this object; input stays off until OnAnimateInComplete.
        if (m_canvasGroup == null)
        {
            m_canvasGroup = GetComponent<CanvasGroup>();
        }

        if(m_canvasGroup != null)
        {
            m_canvasGroup.alpha = m_InitialAlpha;
            m_canvasGroup.interactable = false;
        }

        // Alpha and interactability are set before activation so the first visible frame already
        // uses the starting values.
        gameObject.SetActive(true);

        if (m_Body != null)
        {
            m_Body.transform.localScale = m_InitialScale;
        }

        if(OnOpened != null)
        {
            OnOpened();
        }

        TriggerAnimation("AnimateIn");
        
        if(MainFrameController.Instance)
        {
            MainFrameController.Instance.OnPopupShown(this, m_IsFullScreen);
        }


        // Sends OnPopupShown to this object and its children; DontRequireReceiver avoids an error
        // when none handle it.
        BroadcastMessage("OnPopupShown", SendMessageOptions.DontRequireReceiver);


        if (m_OnShowSound != null)
        {
            m_OnShowSound.Play(AudioManager.Instance, Vector3.zero);
        }
    }

    public void Disable()
    {
        gameObject.SetActive(false);
        m_IsClosing = false;
    }

    public void OnDismiss()
    {
        if (m_IsClosing)
            return; // already closing

        m_IsClosing = true;

        if(m_canvasGroup != null)
        {
            m_canvasGroup.interactable = false;
        }

        TriggerAnimation("AnimateOut");

        if (MainFrameController.Instance)
        {
            MainFrameController.Instance.OnPopupDismissed(this, m_IsFullScreen);
        }

        if (m_OnDismissSound != null)
        {
            m_OnDismissSound.Play(AudioManager.Instance, Vector3.zero);
        }

        // OnClosed fires at the start of the out animation while the object is still active;
        // OnAnimateOutCompleted fires only after it is disabled.
        if (OnClosed != null)
        {
            OnClosed();
        }
    }

    /// <summary>
    /// Restarts and plays every DOTween tween with this id targeting the overlay, the body and this
    /// object, skipping unset links.
    /// </summary>
    void TriggerAnimation(string animationId)
    {
        // overlay anim
        if (m_ScreenOverlay != null)
        {
            DG.Tweening.DOTween.Restart(m_ScreenOverlay.gameObject, animationId);
            DG.Tweening.DOTween.Play(m_ScreenOverlay.gameObject, animationId);
        }

        // body anim
        if (m_Body != null)
        {
            DG.Tweening.DOTween.Restart(m_Body.gameObject, animationId);
            DG.Tweening.DOTween.Play(m_Body.gameObject, animationId);
        }

        DG.Tweening.DOTween.Restart(gameObject, animationId);
        DG.Tweening.DOTween.Play(gameObject, animationId);
    }

    public void OnAnimateInComplete()
    {
        if(m_canvasGroup != null)
        {
            m_canvasGroup.interactable = true;
        }

        if (OnAnimateInCompleted != null)
        {
            OnAnimateInCompleted();
        }
    }

    public void OnAnimateOutComplete()
    {
        if (MainFrameController.Instance)
        {
            // Disable runs after the controller is told, and it clears m_IsClosing so the popup
            // can be shown and dismissed again.
            MainFrameController.Instance.OnPopupAnimOutDone(this, m_IsFullScreen);
        }

        Disable();

        if (OnAnimateOutCompleted != null)
        {
            OnAnimateOutCompleted();
        }
    }
}
