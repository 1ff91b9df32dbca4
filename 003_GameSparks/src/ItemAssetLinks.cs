/*
 * Editor asset listing item sprites by id; GetItem scans linearly and returns the first match, or
 * null.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "CraftingItems", menuName = "GameSystems/Item Asset Links", order = 0)]
public class ItemAssetLinks : ScriptableObject
{
	public Item[] m_Items;

	public Item GetItem(int withId)
	{
		foreach (Item item in m_Items)
		{
			if (item.m_Id == withId)
				return item;
		}

		return null;
	}

	[Serializable]
	public class Item
	{
		public int m_Id;
		public Sprite m_Sprite;
	}
}
