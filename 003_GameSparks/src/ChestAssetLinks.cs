/*
 * A Unity asset, created from the GameSystems menu, listing per-chest display entries: an id, a
 * player-facing name, and closed, open and opening-animation sprites for front and side views;
 * ChestDetails pairs one entry with a chest table row.
 */
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "Chest Asset Links", menuName = "GameSystems/Chest Asset Links", order = 0)]
public class ChestAssetLinks : ScriptableObject
{
    [Serializable]
    public class Item
    {
        [Header("Chest Settings")]
        [Tooltip("The Id of these chest details")]
        public int m_Id;

        [Tooltip("Name shown to the player")]
        public string m_DisplayName;

        [Header("Images")]
        public Sprite m_SpriteFront;

        public Sprite m_SpriteFrontOpen;

        public Sprite m_SpriteSide;

        public Sprite m_SpriteSideOpen;

        public Sprite[] m_SpritesSideOpenAnim;
    };

    public Item[] m_Items;
}
