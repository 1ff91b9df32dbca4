/*
 * Holds one player command at a grid cell, such as placing a unit or block, a taunt or a no-op. It
 * writes and reads its fields through an IBinarySerialiser.
 */
using UnityEngine;
using System;
using System.CodeDom;

// ------------
//	Purpose: Format used to communicate a single user command, to be executed by the GameClient
// ------------
public class UserCommand
{
	public enum Type
	{
		Noop = 0,
		Unit = 1,
		Block = 2,
		Taunt = 3,
	}
	public Type m_Type;
	
	public int m_PlayerId = -1;
	public int m_CellX;
	public int m_CellZ;
	public int m_MarkerId;
	public int m_CardId;
	public int m_CardLevel = 1;
	public int m_BlockType;
	public bool m_ApplyCost;

	public int m_TauntIndex;


	/// <summary>
	/// The type goes out as a single byte and the other fields follow in a fixed order that
	/// Deserialise must mirror exactly.
	/// </summary>
	public void Serialise(IBinarySerialiser serialiser)
	{
		serialiser.Serialise((byte)m_Type);
		serialiser.Serialise(m_PlayerId);
		serialiser.Serialise(m_CellX);
		serialiser.Serialise(m_CellZ);
		serialiser.Serialise(m_BlockType);
		serialiser.Serialise(m_ApplyCost);
		serialiser.Serialise(m_CardId);
		serialiser.Serialise(m_CardLevel);
		serialiser.Serialise(m_MarkerId);
		serialiser.Serialise(m_TauntIndex);
	}

	public bool Deserialise(IBinarySerialiser serialiser)
	{
		byte type = 0;
		
		if (!serialiser.Deserialise(out type)) return false;
		// The byte is cast without a range check, so a value above 3 gives a Type outside the
		// named members.
		m_Type = (Type) type;
		
		// Returns false at the first field that fails, leaving the fields read before it already
		// set.
		if(!serialiser.Deserialise(out m_PlayerId)) return false;
		if(!serialiser.Deserialise(out m_CellX)) return false;
		if(!serialiser.Deserialise(out m_CellZ)) return false;
		if(!serialiser.Deserialise(out m_BlockType)) return false;
		if(!serialiser.Deserialise(out m_ApplyCost)) return false;
		if(!serialiser.Deserialise(out m_CardId)) return false;
		if(!serialiser.Deserialise(out m_CardLevel)) return false;
		if(!serialiser.Deserialise(out m_MarkerId)) return false;
		if(!serialiser.Deserialise(out m_TauntIndex)) return false;
		
		return true;
	}
};
