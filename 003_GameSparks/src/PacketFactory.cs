/*
 * Turns a received type value into a new empty packet for the receiver to fill; an unknown value
 * returns null.
 */
using UnityEngine;

public static class PacketFactory
{
	/// <summary>
	/// These values (0, 1, 2) travel as the type byte, so reordering them breaks the wire format.
	/// </summary>
	public enum PacketType : uint
	{
		TurnPacket,
		ReadyPacket,
		ReadyRequestPacket,
	};

	static public IPacket CreatePacket(PacketType type)
	{
		switch (type)
		{
			case PacketType.TurnPacket:
			return new TurnPacket();

			case PacketType.ReadyPacket:
			return new ReadyPacket();

			case PacketType.ReadyRequestPacket:
			return new ReadyRequestPacket();
		}
		return null;
	}
}
