/*
 * Carries one player's turn: the turn number, player id, a simulation checksum, the match id and
 * that turn's user commands. Serialise and Deserialise walk the fields in the same order, with the
 * command list prefixed by a one-byte count, so a change on one side needs the same change on the
 * other. A received packet is announced through a static event shared by all instances.
 */
using System;
using System.Collections.Generic;

// Packet sent from one client to all others
public class TurnPacket : IPacket
{
    // Info about the outgoing turn
    public int m_TurnNumber = 0;

    public int m_PlayerId = 0;

    public List<UserCommand> m_Commands = new List<UserCommand>();

    public uint m_SimulationCRC = 0;
    public string m_MatchId = null;

    public delegate void TurnPacketDelegate(TurnPacket turn);
    public static event TurnPacketDelegate OnTurnPacket;

    public override PacketFactory.PacketType GetTypeEnum()
    {
        return PacketFactory.PacketType.TurnPacket;
    }

    public override void Serialise(IBinarySerialiser serialiser)
    {
        serialiser.Serialise(m_TurnNumber);
        serialiser.Serialise(m_PlayerId);
        serialiser.Serialise(m_SimulationCRC);
        serialiser.Serialise(m_MatchId);

        // One byte of count is written; the reader loops that many times.
        serialiser.Serialise((byte)m_Commands.Count);
        for (int i = 0; i < m_Commands.Count; i++)
            m_Commands[i].Serialise(serialiser);
    }

    public override bool Deserialise(IBinarySerialiser serialiser)
    {
        if (!serialiser.Deserialise(out m_TurnNumber))
            return false;

        if (!serialiser.Deserialise(out m_PlayerId))
            return false;

        if (!serialiser.Deserialise(out m_SimulationCRC))
            return false;

        if (!serialiser.Deserialise(out m_MatchId))
            return false;

        byte commandCount = 0;
        if (!serialiser.Deserialise(out commandCount))
            return false;
        // Clearing before the loop stops a reused packet from keeping commands from an earlier
        // read.
        m_Commands.Clear();
        for (int i = 0; i < commandCount; i++)
        {
            UserCommand command = new UserCommand();
            command.Deserialise(serialiser);
            m_Commands.Add(command);
        }

        return true;
    }

    public override void TriggerReceivedEvent()
    {
        // The null check avoids invoking an event that has no subscribers.
        if (OnTurnPacket != null)
            OnTurnPacket(this);
    }
}
