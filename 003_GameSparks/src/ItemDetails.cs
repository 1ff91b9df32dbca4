/*
 * Pairs an item's table row with its sprite asset and reads the name, description, rarity and
 * sprite through them, so both must be non-null.
 */
using UnityEngine;

public class ItemDetails
{
	private ItemTable.Row m_Data;
	private ItemAssetLinks.Item m_Assets;

	public ItemDetails(ItemTable.Row data, ItemAssetLinks.Item assets)
	{
		m_Data = data;
		m_Assets = assets;
	}

	public Sprite Sprite
	{
		get { return m_Assets.m_Sprite; }
	}

	public string Name
	{
		get { return m_Data.display_name; }
	}

	public string Description
	{
		get { return m_Data.description; }
	}

	public int Rarity
	{
		get { return m_Data.rarity; }
	}
}
