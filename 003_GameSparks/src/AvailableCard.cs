/*
 * Drives one card tile on the deck screen. The tile can be tapped to toggle its extras panel,
 * dragged, and used to open the info popup or replace mode on CardSelectScreenManager.
 * OnBeginDrag, OnDrag and OnTouchReleased take pointer input, and the last of these hands the card
 * to CardSelectScreenManager.OnCardDropped. Whenever the card is not held, Update eases it back
 * toward its parent's local origin. Configure builds the visuals once and fills them, and
 * inventory changes on the local user fill them again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using BrickWars.Analytics;

public class AvailableCard : MonoBehaviour 
{
    [Tooltip("This GameObject is turned on when this card is selected")]
    public GameObject m_SelectedExtrasControl;
    [Tooltip("Card Visuals prefab will be cloned into this")]
    public GameObject m_CardVisualsRoot;
    [Tooltip("Prefab to use for card visuals")]
    public GameObject m_CardVisualsPrefab;
    [Tooltip("Link to the use button")]
    public GameObject m_UseButton;
    
    [HideInInspector]
    public Transform m_ParentWhenDragging;

    [HideInInspector]
    public Deck.Card m_Card;

    /// <summary>
    /// Refreshed every frame in Update to the number of OnButtonPressed subscribers.
    /// </summary>
    public int ActionCount;

    private Action onButtonPressed;
    /// <summary>
    /// Explicit accessors keep the backing delegate private, so Update can count its invocation
    /// list and OnPressed can invoke it.
    /// </summary>
    public event Action OnButtonPressed
    {
        add
        {
            onButtonPressed += value;
        }
        remove
        {
            onButtonPressed -= value;
        }
    }

    private CardSlot m_CurrentSlot;
    private GameObject m_CardVisualsGO;
    private CardVisuals m_CardVisuals;
    private bool m_IsHeld = false;
    private bool m_WasDragged = false;
    private Transform m_PreviousParent;
    private bool m_SelectionEnabled = false;
    private bool m_DraggingEnabled = false;
    private bool m_UseEnabled = false;

    private Image m_Image;

    /// <summary>
    /// Assigning a slot clears the home flag, so Update resumes easing the card toward the local
    /// origin.
    /// </summary>
    public CardSlot CurrentSlot { get { return m_CurrentSlot; } set { m_CurrentSlot = value; m_AtHomePosition = false; } }


    Vector3 m_HoldOffset = Vector3.zero;
    bool m_AtHomePosition = true;

    public bool UseEnabled
    {
        get
        {
            return m_UseEnabled;
        }
        set
        {
            m_UseEnabled = value;
            m_UseButton.SetActive(m_UseEnabled);
        }
    }

    public bool SelectionEnabled 
    { 
        get { return m_SelectionEnabled;}
        set 
        {
            m_SelectionEnabled = value;
            if (!m_SelectionEnabled)
            {
                HideSelectedExtras();
            }

            if (m_Image != null)
            {
                // Both setters recompute the same OR, so in either order the card receives
                // raycasts while either mode is on. Before Start, m_Image is still null and Start
                // applies the value.
                m_Image.raycastTarget = m_SelectionEnabled || m_DraggingEnabled;
            }
        }
    }

    public bool DraggingEnabled 
    { 
        get { return m_DraggingEnabled;}
        set 
        {
            m_DraggingEnabled = value;
            if (!m_DraggingEnabled)
            {
                // Turning dragging off snaps the card home at once instead of easing it back.
                transform.localPosition = Vector3.zero;
            }

            if (m_Image != null)
            {
                m_Image.raycastTarget = m_SelectionEnabled || m_DraggingEnabled;
            }
        }
    }

    public void Configure(Deck.Card card)
    {
        m_Card = card;

        // The visuals child is created only on the first Configure; later calls just repopulate
        // it.
        if (m_CardVisualsGO == null)
        {
            m_CardVisualsGO = Instantiate(m_CardVisualsPrefab, transform);
            m_CardVisualsGO.transform.localPosition = Vector3.zero;
            m_CardVisuals = m_CardVisualsGO.GetComponentInChildren<CardVisuals>(true);
        }

        BrickWarsUser user = BrickWarsUser.GetLocalUser();
        m_CardVisuals.Populate(card, user.CanAffordCardUpgrade(card));
    }

    public void OnBeginDrag()
    {
        if (!m_DraggingEnabled)
        {
            return;
        }

        
        m_IsHeld = true;
        m_AtHomePosition = false;
        m_WasDragged = true;

        HideAllOtherExtras();

        // Keeps the grab point under the pointer instead of jumping the card's pivot to it.
        m_HoldOffset = transform.position - Input.mousePosition;

        
        // The old parent is kept so that OnDroppedOnEmptySpace can put the card back under it.
        m_PreviousParent = transform.parent;
        transform.SetParent(m_ParentWhenDragging);
    }

    public void OnDrag()
    {
        if (!m_DraggingEnabled)
        {
            return;
        }

        m_WasDragged = true;

        m_IsHeld = true;
        m_AtHomePosition = false;

        transform.position = Input.mousePosition + m_HoldOffset;
    }

    public void OnTouchReleased()
    {
        if (!m_DraggingEnabled)
        {
            return;
        }

        m_IsHeld = false;
        m_AtHomePosition = false;

        HideSelectedExtras();

        CardSelectScreenManager.Instance.OnCardDropped(this);
    }

    public void OnDroppedOnEmptySpace()
    {
        HideSelectedExtras();

        if (m_PreviousParent != null)
        {
            transform.SetParent(m_PreviousParent);
        }
    }

    public void OnDragFinished()
    {
        if (!m_DraggingEnabled)
        {
            return;
        }

        m_IsHeld = false;
        m_AtHomePosition = false;
    }

    void Start()
    {
        // This subscription lasts from Start to OnDestroy and does not follow the enabled state.
        BrickWarsUser.GetLocalUser().OnInventoryChanged += InventoryChanged;

        m_SelectedExtrasControl.SetActive(false);

        m_Image = GetComponent<Image>();
        if (m_Image != null)
        {
            m_Image.raycastTarget = m_DraggingEnabled || m_SelectionEnabled;
        }
    }

    void Update()
    {
        ActionCount = onButtonPressed != null ? onButtonPressed.GetInvocationList().Length : 0;

        // Each frame the distance to the origin shrinks by 20%. From 10 units it takes 21 frames
        // to reach about 0.092, and the next frame marks the card home without setting it exactly
        // to zero.
        if (!m_IsHeld && !m_AtHomePosition && m_DraggingEnabled)
        {
            Vector3 homePosition = Vector3.zero;
            float currDist = Vector3.Distance(homePosition, transform.localPosition);
            if (currDist > 0.1f) // 0.1 is close enough
            {
                Vector3 normToHome = (transform.localPosition - homePosition).normalized;
                currDist *= 0.8f;

                transform.localPosition = homePosition + (normToHome * currDist);
            }
            else
            {
                m_AtHomePosition = true;
            }
        }
    }

    void OnDestroy()
    {
        BrickWarsUser.GetLocalUser().OnInventoryChanged -= InventoryChanged;
    }

    public void OnPressed()
    {
        if (!m_SelectionEnabled)
        {
            return;
        }

        // A press that ends a drag is swallowed once, and clearing m_WasDragged lets the next tap
        // through.
        if (m_IsHeld || m_WasDragged)
        {
            m_WasDragged = false;
            return;
        }

        bool shouldShow = !m_SelectedExtrasControl.activeSelf;

        if (shouldShow)
        {
            // FindObjectsOfType includes this card, so its own panel is closed too before being
            // reopened.
            HideAllOtherExtras();
            m_SelectedExtrasControl.SetActive(true);

            // Moving the parent to last draws it above its siblings, so the open panel is not
            // covered.
            transform.parent.SetAsLastSibling();
        }
        else
        {
            HideSelectedExtras();
        }

        if (onButtonPressed != null)
        {
            onButtonPressed();
        }
    }

    void HideAllOtherExtras()
    {
        AvailableCard[] allOtherAvailableCards = FindObjectsOfType<AvailableCard>();
        foreach (AvailableCard otherCard in allOtherAvailableCards)
        {
            otherCard.HideSelectedExtras();
        }
    }

    public void HideSelectedExtras()
    {
        m_SelectedExtrasControl.SetActive(false);
    }

    public void OnShowInfo()
    {
        BrickWars.Analytics.Events.ui_interact_deck_screen.Submit(BrickWars.Analytics.Events.ui_interact_deck_screen.location.card_info);
        HideSelectedExtras();

        CardSelectScreenManager.Instance.UI_ShowCardDetailsPopup(m_Card);
    }

    public void OnUseCard()
    {
        BrickWars.Analytics.Events.ui_interact_deck_screen.Submit(BrickWars.Analytics.Events.ui_interact_deck_screen.location.card_use);
        HideSelectedExtras();

        CardSelectScreenManager.Instance.UI_EnterReplaceCardMode(this);
    }

    void InventoryChanged(BrickWarsUser user)
    {
        // Events for any other user are ignored.
        if (user != BrickWarsUser.GetLocalUser())
        {
            return;
        }

        m_CardVisuals.Populate(m_Card, user.CanAffordCardUpgrade(m_Card));
    }
}
