/*
 * Draws a card for the local user. Populate stores the card and calls RefreshUI, which sets the
 * level or unlocking arena name, unlock label, icon desaturation, mana cost, art, rarity border
 * colour and upgrade markers. While enabled, it listens to the user's inventory and bank events
 * and redraws with affordability recomputed from the user. Populate instead uses the flag it is
 * given, false by default. Every UI field is optional and skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class CardVisuals : MonoBehaviour 
{

    public TextMeshProUGUI m_CardLevelText;
    public TextMeshProUGUI m_CardManaCostText;
    public Image m_CardImage;
    public ColourSetter m_BorderColourSetter;
    public TextMeshProUGUI m_UnlockText;
    public Graphic m_IconMaterialOwner;
    public List<GameObject> m_EnableIfCanUpgrade;
    private Material m_IconMaterial;

    private Deck.Card m_Card;

    //---------------------------------------------------------------------------
    void Awake()
    {
        if(m_IconMaterialOwner != null)
        {
            // The graphic gets its own copy of its material, so setting _Desaturate on one card
            // does not change others sharing that material.
            m_IconMaterial = new Material(m_IconMaterialOwner.material);
            m_IconMaterialOwner.material = m_IconMaterial;
        }
    }

    //---------------------------------------------------------------------------
    void OnEnable()
    {
        BrickWarsUser player = BrickWarsUser.GetLocalUser();
        player.OnInventoryChanged += OnInventoryChanged;
        player.OnBankChanged += OnBankChanged;
    }

    //---------------------------------------------------------------------------
    void OnDisable()
    {
        BrickWarsUser player = BrickWarsUser.GetLocalUser();
        player.OnInventoryChanged -= OnInventoryChanged;
        player.OnBankChanged -= OnBankChanged;
    }

    //---------------------------------------------------------------------------
    void OnBankChanged(BrickWarsUser user)
    {
        OnInventoryChanged(user);
    }

    //---------------------------------------------------------------------------
    void OnInventoryChanged(BrickWarsUser user)
    {
        // Events arriving before Populate, or after a null card, do nothing.
        if(m_Card == null)
            return;

        bool canAffordUpgrade = user.CanAffordCardUpgrade(m_Card);

        RefreshUI(m_Card, canAffordUpgrade);
    }

    //---------------------------------------------------------------------------
    public void Populate(Deck.Card card, bool showUgpradeAvailable = false)
    {
        this.m_Card = card;

        if(m_Card != null)
        {
            RefreshUI(m_Card, showUgpradeAvailable);
        }
    }

    //---------------------------------------------------------------------------
    void RefreshUI(Deck.Card card, bool canAffordUpgrade)
    {
        BrickWarsUser player = BrickWarsUser.GetLocalUser();
        int cardOwned = player.GetInventoryItemCountById(m_Card.CardId);

        if(m_CardLevelText != null)
        {
            // An unowned card shows the name of the arena that unlocks it instead of a level. If
            // no arena is found, the previous text stays.
            if(cardOwned == 0)
            {
                ArenaDetails arenaToUnlock = Deck.Card.GetArenaForCard(card.CardId);
                if(arenaToUnlock != null)
                {
                    m_CardLevelText.text = arenaToUnlock.Name;
                }
            }
            else
            {
                m_CardLevelText.text = "Level " + player.GetCardLevel(m_Card.CardId);
            }
        }

        if(m_UnlockText != null)
        {
            m_UnlockText.gameObject.SetActive(cardOwned == 0);
        }

        if(m_IconMaterial != null)
        {
            // 1 greys out the icon of an unowned card; 0 restores it for owned cards.
            m_IconMaterial.SetFloat("_Desaturate", cardOwned == 0 ? 1 : 0);
        }

        if(m_CardManaCostText != null)
        {
            // A mana cost of 0 hides the cost text's parent object, so its background disappears
            // with it.
            if(card.Details.ManaCost == 0)
            {
                m_CardManaCostText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                m_CardManaCostText.transform.parent.gameObject.SetActive(true);
                m_CardManaCostText.text = card.Details.ManaCost.ToString();
            }
        }

        if(m_CardImage != null)
        {
            m_CardImage.sprite = card.Details.Card;
        }

        if(m_BorderColourSetter != null)
        {
            // The border takes the colour name from the rarity settings of the card's rarity.
            m_BorderColourSetter.SetColour(GlobalConfig.Instance.GetRaritySettings(card.Details.Rarity).m_ColourName);
        }

        if(m_EnableIfCanUpgrade != null)
        {
            foreach(GameObject go in m_EnableIfCanUpgrade)
            {
                // Each marker is shown only when an upgrade is affordable.
                go.SetActive(canAffordUpgrade);
            }
        }
    }
}
