/*
 * Base behaviour for a draggable deploy card in the hand: subclasses supply the readiness, cost
 * and placement hooks, and this class handles selection, dragging, scaling and visual state.
 * Selection is shared through the static s_SelectedButton, which SelectButton sets after
 * deselecting every button in the scene. Touch down selects the card and records a hold offset;
 * while m_isDragging is set, Update calls Reposition each frame, which shrinks the card as it
 * nears the transition line and swaps it for a placement indicator once past it. Update also polls
 * affordability every frame but acts only on changes: desaturation, the ready animation, the
 * cooldown sound and the call-to-action.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public abstract class BaseDeployButton : MonoBehaviour
{
    public Transform m_CardToUnitTransitionLine;

    public UnityEngine.UI.Image m_TimerOverlay;

    public UnityEngine.UI.Image m_UnitImage;
    public UnityEngine.UI.Graphic m_MaterialToSetOwner;

    public GameObject m_SelectedIndicator;

    public bool ForceUnavailable;

    [Tooltip("Animation ID to call players attention to this card.")]
    public string m_CallToActionAnimatiom;
    [Tooltip("Animation ID that plays once when this card becomes ready (player just got enough mana/time")]
    public string m_OnReadyAnimation;

    [Tooltip("Makes this card un-interactable")]
    public bool m_DisableInput;

    [Space]
    [Header("Audio")]
    public ISound m_CardGrabbed;
    public ISound m_CardReleased;
    public ISound m_CooldownExpire;

    public bool m_DesaturateWhenUnavailable = true;

    /// <summary>
    /// Built in Start from this object's DOTweenAnimation components, keyed by their id; if two
    /// share an id, the later one in GetComponents order wins.
    /// </summary>
    Dictionary<string, DOTweenAnimation> m_Animations = new Dictionary<string, DOTweenAnimation>();
    
    protected abstract float GetReadyFraction();

    protected abstract void OnSelectCard();
    protected abstract void OnDeselectCard();

    protected abstract bool CanAffordToCast();

    protected abstract void ShowPlacementIndicator();
    protected abstract void HidePlacementIndicator();

    protected abstract bool WantCallToAction();

    public static void SelectButton(BaseDeployButton selectedButton)
    {
        // The button list is found on each call, so the buttons of a reloaded scene are the ones
        // deselected.
        BaseDeployButton[] allButtons = FindObjectsOfType<BaseDeployButton>();

        if (allButtons != null)
        {
            // Every button is deselected first, the one being selected included, so the chosen
            // button's OnSelectCard runs after its own OnDeselectCard; passing null only clears
            // the selection.
            foreach (BaseDeployButton button in allButtons)
            {
                button.OnDeselectCard();

                if (button.m_SelectedIndicator != null)
                {
                    button.m_SelectedIndicator.SetActive(false);
                }                
            }
        }

        if(selectedButton != null)
        {
            selectedButton.OnSelectCard();

            if(selectedButton.m_SelectedIndicator != null)
            {
                selectedButton.m_SelectedIndicator.SetActive(true);
            }
        }

        s_SelectedButton = selectedButton;
    }

    public void Start()
    {
        DOTweenAnimation[] animations = GetComponents<DOTweenAnimation>();
        foreach (DOTweenAnimation anim in animations)
        {
            m_Animations[anim.id] = anim;
        }

        if (m_SelectedIndicator != null)
        {
            m_SelectedIndicator.SetActive(false);
        }

        m_WasCallToAction = false;

        // Reposition measures scale against this starting distance, so it is taken from the docked
        // position before any drag moves the card.
        if (m_CardToUnitTransitionLine)
        {
            m_StartDistanceToTransitionLine = Mathf.Abs(transform.position.y - m_CardToUnitTransitionLine.transform.position.y);
        }

        OnButtonConfigChanged();
    }

    private bool IsOverTransitionLine
    {
        get
        {
            var pos = Input.mousePosition;
            // Reposition places the card at the mouse plus m_HoldOffset, so this sum is the card's
            // own y, and the test is whether the card has crossed the line.
            return pos.y + m_HoldOffset.y > m_CardToUnitTransitionLine.transform.position.y;
        }
    }

    protected bool IsHeld
    {
        // True only for the button last passed to SelectButton; it stays true after release until
        // OnDragFinished or OnUsed clears the selection.
        get { return s_SelectedButton == this;  }
    }

    protected void ReturnToDock()
    {
        m_isDragging = false;
        // Local zero is the parent's origin, which serves as the dock slot; scale is restored too,
        // after Reposition shrank or hid the card.
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
    }

    public void OnTouchDown()
    {
        if (m_DisableInput)
            return;

        SelectButton(this);

        // The offset between card and pointer keeps the card from jumping its centre onto the
        // pointer when dragging starts.
        m_HoldOffset = transform.position - Input.mousePosition;
        // As the last sibling, the card's parent is drawn after its siblings, so the dragged card
        // shows on top.
        transform.parent.SetAsLastSibling();

        if (m_CardGrabbed != null)
        {
            m_CardGrabbed.Play(AudioManager.Instance, Vector3.zero);
        }
    }

    public void Reposition()
    {
        if (m_DisableInput)
            return;

        transform.position = Input.mousePosition + m_HoldOffset;

        float distToTransition;
        var pos = transform.position;

        distToTransition = Mathf.Abs(pos.y - m_CardToUnitTransitionLine.transform.position.y);

        // E.g. starting 200 units from the line and now 50 away gives 0.25; the clamp keeps the
        // card at least a tenth of full size and never larger than when docked.
        float scale = Mathf.Clamp(distToTransition / m_StartDistanceToTransitionLine, 0.1f, 1f);
        transform.localScale = new Vector3(scale, scale, scale);

        if (IsOverTransitionLine)
        {
            // This runs on every frame the card is over the line, so implementations must tolerate
            // repeated calls.
            ShowPlacementIndicator();
            // Past the line, zero scale hides the card and overrides the distance scale above,
            // while the placement indicator stands in for it.
            transform.localScale = Vector3.zero;
        }
        else
        {
            HidePlacementIndicator();
        }
    }

    public void OnTouchReleased()
    {
        if (m_DisableInput)
            return;

        // Releasing only docks the card; unlike OnDragFinished, it keeps the selection.
        ReturnToDock();
    }

    private void OnBeginDrag()
    {
        // Sets the flag that makes Update call Reposition every frame until OnEndDrag or
        // ReturnToDock clears it.
        m_HoldOffset = transform.position - Input.mousePosition;
        m_isDragging = true;
    }

    private void OnEndDrag()
    {
        m_isDragging = false;
    }

    public void OnDragFinished()
    {
        if (m_DisableInput)
            return;

        SelectButton(null);

        ReturnToDock();

        if (m_CardReleased != null)
        {
            m_CardReleased.Play(AudioManager.Instance, Vector3.zero);
        }
    }

    public void OnClicked()
    {
        if (m_DisableInput)
            return;

        SelectButton(this);
    }

    public virtual void OnUsed()
    {
        if (m_DisableInput)
            return;

        SelectButton(null);
    }

    // Update is called once per frame
    private void Update()
    {
        if (m_isDragging)
        {
            Reposition();
        }

        var player = Player.GetLocalPlayer();
        if (player && m_TimerOverlay)
        {
            // ForceUnavailable overrides affordability, so a forced card stays desaturated and
            // never plays its ready cues.
            bool couldUseThis = CanAffordToCast() && !this.ForceUnavailable;

            // Rising edge only: this plays when the card turns usable since last frame, and not
            // while it is held. Because m_PrevCouldUse starts false, a card that is usable on its
            // first polled frame plays this, and the cooldown sound below, at once.
            if( couldUseThis && !m_PrevCouldUse && !IsHeld && m_Animations.ContainsKey(m_OnReadyAnimation) )
            {
                m_Animations[ m_OnReadyAnimation ].DORewindAndPlayNext();
            }

            // Desaturation and the cooldown sound follow changes only, so neither repeats every
            // frame.
            if (couldUseThis != m_PrevCouldUse)
            {
                UpdateDesaturated(!couldUseThis);

                if (couldUseThis && m_CooldownExpire != null)
                {
                    m_CooldownExpire.Play(AudioManager.Instance, Vector3.zero);
                }
            }

            if (m_Animations.ContainsKey(m_CallToActionAnimatiom))
            {
                bool wantCTA = WantCallToAction() && !IsHeld;
                // The call-to-action tween is started or rewound only when the wanted state flips;
                // picking the card up cancels it through IsHeld.
                if (m_WasCallToAction != wantCTA)
                {
                    if (wantCTA)
                    {
                        m_Animations[m_CallToActionAnimatiom].DOPlay();
                    }
                    else
                    {
                        m_Animations[m_CallToActionAnimatiom].DORewind();
                    }

                    m_WasCallToAction = wantCTA;
                }
            }

            // Must be stored after the edge checks above, which compare against last frame's
            // value.
            m_PrevCouldUse = couldUseThis;

            float clampedReadyFrac = GetReadyFraction();
            m_TimerOverlay.fillAmount = clampedReadyFrac;
        }
    }

    private void UpdateDesaturated(bool desaturate)
    {
        if (!m_DesaturateWhenUnavailable)
            return;

        if (m_MaterialInstance)
        {
            m_MaterialInstance.SetFloat("_Desaturate", desaturate ? 1.0f : 0.0f);
        }
    }

    protected void OnButtonConfigChanged()
    {
        // The graphic's material is copied once, so setting _Desaturate affects only this button
        // and not others that share the material; later calls reuse the copy.
        if( m_MaterialInstance == null && m_MaterialToSetOwner != null )
        {
            m_MaterialInstance = new Material( m_MaterialToSetOwner.material );
            m_MaterialToSetOwner.material = m_MaterialInstance;
        }
        // Applies desaturation straight from CanAffordToCast, so the shown state is right even
        // before Update's first change check.
        UpdateDesaturated( !CanAffordToCast() );
    }

    /// <summary>
    /// Shared by all buttons: the card currently picked up or clicked, or null.
    /// </summary>
    public static BaseDeployButton s_SelectedButton;

    private bool m_isDragging = false;

    private bool m_PrevCouldUse = false;

    private float m_StartDistanceToTransitionLine = 0;

    private Vector3 m_HoldOffset = new Vector3(0, 0, 0);

    private bool m_WasCallToAction = false;

    private Material m_DefaultMaterial;
    private Material m_DesaturatedMaterial;
    private Material m_MaterialInstance;
}
