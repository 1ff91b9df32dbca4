/*
 * Reward bundle of coins, gems, XP and item stacks.
 */
using System.Collections.Generic;

public class ItemSet
{
	public int m_Coins;
	public int m_Gems;
	public int m_XP;
	public List<Item> m_Items = new List<Item>();

	/// <summary>
	/// Merges into an existing stack with the same id: AddItem(5, 2) then AddItem(5, 3) leaves one
	/// entry with count 5. Only ids not yet present append.
	/// </summary>
	public void AddItem(int itemId, int count)
	{
		for (int i = 0; i < m_Items.Count; ++i)
		{
			if (m_Items[i].m_ItemId == itemId)
			{
				m_Items[i].m_ItemCount += count;
				return;
			}
		}
		m_Items.Add(new Item(itemId, count));
	}

	public bool Contains(int itemId)
	{
		foreach (Item i in m_Items)
		{
			if (i.m_ItemId == itemId)
			{
				return true;
			}
		}
		return false;
	}

	public class Item
	{
		public int m_ItemId;
		public int m_ItemCount;

		public Item(int id, int count)
		{
			m_ItemId = id;
			m_ItemCount = count;
		}
	}
}
