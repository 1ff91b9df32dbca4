/*
 * A Unity asset, created from the GameSystems menu, holding an editable array of per-card entries
 * that link a numeric id to a card's sprite, placement and preview prefabs, AI helper script,
 * placement options and display text. CardDetails pairs one of these entries with a card table row
 * and upgrade data and reads the fields through properties, so this asset supplies the
 * presentation side and the tables supply the numbers.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "CardAssetLinks", menuName = "GameSystems/Card Asset Links", order = 0)]
public class CardAssetLinks : ScriptableObject
{
    [Serializable]
    public class Card
    {
        //Code
        [Tooltip("Card Identifier")]
        public int m_Id;

        [Tooltip("Script for helping AI use this Card")]
        public BaseAICardScript m_AIScript;

        [Tooltip("How far vertically this units healthbar is offset")]
        public float m_HealthBarHeight;

        [Tooltip("Placement Options")]
        public UnitControl.UnitPlacementOptions m_PlacementOptions;

        [Header("GameObject links")]
        [Tooltip("The image used for this card when in the players hand/deck")]
        public Sprite m_Card;

        [Tooltip("The prefab to spawn when placing this unit")]
        public GameObject m_Prefab;

        [Tooltip("The prefab to spawn as a preview when draggin the unit placement indicator around in the world. Can be null, in which case Prefab will be used")]
        public GameObject m_PreviewPrefab;
        
        [Header("Card Details")]
        [Tooltip("The name of this card, as displayed to the player")]
        public string m_DisplayName = "Unit Name";

        [Tooltip("Flavour text describing this unit")]
        public string m_DescriptionText = "Unit description goes here.";

        [Tooltip("Can the player put this card into their deck")]
        public bool m_CanGoInDeck = true;

        [Tooltip("Will other units target this unit to attack it")]
        public bool m_CanBeTargeted = true;

        [Tooltip("Which stats are visible in the card's info screen")]
        public VisibleStats m_visibleStats = new VisibleStats();
    }

	/// <summary>
	/// Each entry carries its own m_Id; nothing in this class relies on array order.
	/// </summary>
	public Card[] m_Cards;
}
