/*
 * Parses a reward payload from a GameSparks GSData message into a chest id, arena XP, an unlocked
 * arena id and lists of currency and item quantities, and tells listeners about it through a
 * static event. FromGameSparks reads the unlocked arena id from GSData directly and re-parses the
 * rest from the message's JSON text; each absent key gives 0 or an empty list. Currencies are
 * keyed by string code and items by integer id, and AddCurrency merges into an existing currency
 * entry instead of adding a second one.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class PlayerRewardUpdate
{
	public struct Currency
	{
		public Currency( string code, int qty )
		{
			Code = code;
			Quantity = qty;
		}

		public string Code;
		public int Quantity;

		/// <summary>
		/// Only the coin and gem codes have icons; any other code gives null.
		/// </summary>
		public  Sprite Icon
		{
			get
			{
				if( Code == Constants.CoinId )
				{
					return GlobalConfig.Instance.m_CoinIcon;
				}
				if( Code == Constants.GemsId )
				{
					return GlobalConfig.Instance.m_GemIcon;
				}
				return null;
			}
		}
	}

	public struct Item
	{
		public int Code;
		public int Quantity;
	}

	public delegate void RewardUpdated( PlayerRewardUpdate update );

	public static event RewardUpdated OnRewardUpdated;

	public void AddCurrency( string code, int count )
	{
		int qty = GetCurrencyCount ( code );

		qty += count;
		
		// The loop breaks right after Remove, before the enumerator moves on over the changed
		// list; the summed entry is re-added at the end, e.g. 50 coins plus 20 leaves one entry of
		// 70.
		foreach( var curr in m_Currencies )
		{
			if( curr.Code == code )
			{
				m_Currencies.Remove(curr);
				break;
			}
		}

		m_Currencies.Add(new Currency(code,qty));
	}

	public int GetCurrencyCount( string code )
	{
		foreach( var currency in m_Currencies )
		{
			if( currency.Code == code )
			{
				return currency.Quantity;
			}
		}
		return 0;
	}

	public int GetItemCount( int itemId )
	{
		foreach( Item item in m_Items )
		{
			if( item.Code == itemId )
			{
				return item.Quantity;
			}
		}
		return 0;
	}


	public static PlayerRewardUpdate FromGameSparks( GameSparks.Core.GSData data )
	{
		PlayerRewardUpdate result = new PlayerRewardUpdate();
		
		result.m_Currencies = new List<Currency>();
		result.m_Items = new List<Item>();


		// A missing key and a null from GetInt both give 0.
		result.m_UnlockedArenaId = data.ContainsKey("unlocked_arena_id")?data.GetInt("unlocked_arena_id")??0:0;

		JSONObject json = JSONObject.Parse ( data.JSON );

		result.m_ChestId = json.ContainsKey("chest_id") ? (int)json.GetNumber("chest_id") : 0;
		result.m_ArenaXP = json.ContainsKey("arena_xp") ? (int)json.GetNumber("arena_xp") : 0;

		JSONObject currencyObj = json.ContainsKey("currencies") ? json.GetObject("currencies") : null;

		if( currencyObj != null )
		{
			foreach( KeyValuePair<string, JSONValue> pair in currencyObj )
			{
				// Number is cast to int, so fractional amounts are truncated.
				Currency currency = new Currency(pair.Key, (int)pair.Value.Number);

				result.m_Currencies.Add(currency);
			}
		}
		
		JSONObject itemObj = json.ContainsKey("items") ? json.GetObject("items") : null;
		if( itemObj != null )
		{
			foreach( KeyValuePair<string, JSONValue> pair in itemObj )
			{
				Item item;
				// Item keys must be numeric strings; int.Parse throws on anything else.
				item.Code = int.Parse(pair.Key);
				item.Quantity = (int)pair.Value.Number;

				result.m_Items.Add(item);
			}
		}

		return result;
	}

	public void InvokeUpdatedEvent()
	{
		// Copied to a local before the null check so a handler removed between check and call
		// cannot leave a null to invoke.
		var evnt = OnRewardUpdated;

		if( evnt != null )
		{
			evnt(this);
		}
	}


	public int m_ChestId;
	public int m_ArenaXP;
	public int m_UnlockedArenaId;
	public List<Currency> m_Currencies = new List<Currency> ();
	public List<Item> m_Items = new List<Item> ();
}
