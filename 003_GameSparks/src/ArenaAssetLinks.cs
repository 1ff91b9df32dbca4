/*
 * Editor-created asset listing, for each arena id, the display name, preview sprite and background
 * prefab that ArenaDetails pairs with table data.
 */
using UnityEngine;

[CreateAssetMenu(
   fileName = "ArenaAssetLinks",
   menuName = "GameSystems/Arena Asset Links",
   order = 0)]
public class ArenaAssetLinks : ScriptableObject
{
   [System.Serializable]
   public class Item
   {
       public int m_Id;
       public string m_DisplayName;
       public Sprite m_PreviewImage;
       public GameObject m_BackgroundPrefab;
   }

    public Item[] m_Arenas;
}
