/*
 * Packs values into a growable byte list and reads them back in the same order through one read
 * cursor, m_deserialiseIndex, which only the Deserialise methods advance. Writers append to the
 * list. Each primitive reader checks GetRemainingDataSize first and returns false without moving
 * the cursor when too few bytes remain. Ints and uints are written big-endian by hand, while
 * Fix64, float and string chars use BitConverter in the machine's byte order, so both ends must
 * share that order. Composite types are built from the primitive overloads, and Initialise or
 * Clear resets both the buffer and the cursor before a new read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

// This version uses a list<byte> for the output data.
// This is more memory efficient than uses a string to store the output data.
public class RawBinarySerialiser : IBinarySerialiser
{
    public int m_initialCapacity = 1024;
    /// <summary>
    /// Holds every written byte and, after Initialise, the bytes being read; the list grows past
    /// 1024 as needed.
    /// </summary>
    List<byte> m_buffer = new List<byte>(1024);

    /// <summary>
    /// Position of the next unread byte; it stays between 0 and m_buffer.Count because each reader
    /// checks the remaining size before advancing.
    /// </summary>
    int m_deserialiseIndex = 0;

    public RawBinarySerialiser()
    {
    }

    public override void Serialise(byte value)
    {
        m_buffer.Add(value);
    }

    public override void Serialise(byte[] value)
    {
        // Null and empty arrays both become a single zero length byte, so Deserialise hands back
        // null for either.
        if (value == null || value.Length == 0)
        {
            Serialise((byte)0);
            return;
        }

        // Length is stored in one byte, so arrays longer than 255 bytes cannot be written.
        if (value.Length > byte.MaxValue)
            throw new ArgumentOutOfRangeException("value", "Byte array length must not exceed 255.");

        // Layout is one length byte followed by the raw bytes, e.g. {7, 9} becomes 02 07 09.
        Serialise((byte)value.Length);

        m_buffer.AddRange(value);
    }

    public override void Serialise(int value)
    {
        // Big-endian, most significant byte first: 0x01020304 is written 01 02 03 04, and the
        // reader shifts the bytes back in the same order.
        m_buffer.Add((byte)((value >> 24) & 0xFF));
        m_buffer.Add((byte)((value >> 16) & 0xFF));
        m_buffer.Add((byte)((value >> 8) & 0xFF));
        m_buffer.Add((byte)(value & 0xFF));
    }

    public override void Serialise(uint value)
    {
        m_buffer.Add((byte)((value >> 24) & 0xFF));
        m_buffer.Add((byte)((value >> 16) & 0xFF));
        m_buffer.Add((byte)((value >> 8) & 0xFF));
        m_buffer.Add((byte)(value & 0xFF));
    }

    public override void Serialise(bool value)
    {
        // Writes 1 for true and 0 for false.
        m_buffer.Add(Convert.ToByte(value));
    }

    public override void Serialise(FixMath.NET.Fix64 value)
    {
        // Stores the 64-bit raw fixed-point value as 8 bytes, so it round-trips exactly.
        m_buffer.AddRange(BitConverter.GetBytes(value.RawValue));
    }

    public override void Serialise(float value)
    {
        m_buffer.AddRange(BitConverter.GetBytes(value));
    }

    public override void Serialise(float value, int decimalPrecision)
    {
        // Scales and floors to an int: 1.234f at precision 100 gives FloorToInt(123.4) = 123, read
        // back as 1.23; -1.234f gives -124, read back as -1.24, because flooring rounds toward
        // negative infinity.
        Serialise(Mathf.FloorToInt(value * decimalPrecision));
    }

    public override void Serialise(string value)
    {
        // Writes a 4-byte char count, then each UTF-16 char as 2 bytes, so "ab" takes 4 + 4 = 8
        // bytes; value must not be null.
        Serialise(value.Length);
        for (int i = 0; i < value.Length; ++i)
            m_buffer.AddRange(BitConverter.GetBytes(value[i]));
    }

    public override void Serialise(Vector2 value)
    {
        Serialise(value.x);
        Serialise(value.y);
    }

    public override void Serialise(Vector2 value, int decimalPrecision)
    {
        Serialise(value.x, decimalPrecision);
        Serialise(value.y, decimalPrecision);
    }

    public override void Serialise(FixVector3 value)
    {
        Serialise(value.x);
        Serialise(value.y);
        Serialise(value.z);
    }

    public override bool Deserialise(out byte value)
    {
        value = 0;

        if (GetRemainingDataSize() < sizeof(byte))
            return false;

        value = m_buffer[m_deserialiseIndex];
        ++m_deserialiseIndex;

        return true;
    }

    public override bool Deserialise(out byte[] value)
    {
        value = null;

        byte length;
        if (!Deserialise(out length))
            return false;

        // A zero length returns true with value still null, matching how null and empty arrays are
        // written.
        if (length == 0)
            return true;

        if (GetRemainingDataSize() < length)
            return false;

        value = m_buffer.GetRange(m_deserialiseIndex, length).ToArray();

        m_deserialiseIndex += length;

        return true;
    }

    public override bool Deserialise(out int value)
    {
        value = 0;

        if (GetRemainingDataSize() < sizeof(int))
            return false;

        // Bytes are promoted to int before shifting, so a first byte of 0x80 or more sets the sign
        // bit and gives a negative value, the inverse of Serialise(int).
        value |= (m_buffer[m_deserialiseIndex] << 24);
        value |= (m_buffer[m_deserialiseIndex + 1] << 16);
        value |= (m_buffer[m_deserialiseIndex + 2] << 8);
        value |= m_buffer[m_deserialiseIndex + 3];

        m_deserialiseIndex += 4;

        return true;
    }

    public override bool Deserialise(out uint value)
    {
        value = 0;

        if (GetRemainingDataSize() < sizeof(int))
            return false;

        value |= ((uint)m_buffer[m_deserialiseIndex] << 24);
        value |= ((uint)m_buffer[m_deserialiseIndex + 1] << 16);
        value |= ((uint)m_buffer[m_deserialiseIndex + 2] << 8);
        value |= m_buffer[m_deserialiseIndex + 3];

        m_deserialiseIndex += 4;

        return true;
    }

    public override bool Deserialise(out bool value)
    {
        if (GetRemainingDataSize() < sizeof(byte))
        {
            value = false;
            return false;
        }

        // Any nonzero byte reads as true.
        value = Convert.ToBoolean(m_buffer[m_deserialiseIndex]);
        ++m_deserialiseIndex;

        return true;
    }


    public override bool Deserialise(out FixMath.NET.Fix64 value)
    {
        if (GetRemainingDataSize() < sizeof(long))
        {
            value = FixMath.NET.Fix64.Zero;
            return false;
        }

        // Copies the whole buffer to an array to read 8 bytes at the cursor; the size check above
        // guarantees those 8 bytes exist.
        value = FixMath.NET.Fix64.FromRaw(BitConverter.ToInt64(m_buffer.ToArray(), m_deserialiseIndex));
        m_deserialiseIndex += sizeof(long);

        return true;
    }

    public override bool Deserialise(out float value)
    {
        if (GetRemainingDataSize() < sizeof(float))
        {
            value = 0.0f;
            return false;
        }

        value = BitConverter.ToSingle(m_buffer.ToArray(), m_deserialiseIndex);
        m_deserialiseIndex += sizeof(float);

        return true;
    }

    public override bool Deserialise(out float value, int decimalPrecision)
    {
        int temporaryValue = 0;
        if (!Deserialise(out temporaryValue))
        {
            value = 0;
            return false;
        }
        // Divides the stored int by the precision passed here, which must equal the one used when
        // writing or the result is scaled.
        value = (float)temporaryValue / (float)decimalPrecision;
        return true;
    }

    public override bool Deserialise(out string value)
    {
        value = string.Empty;

        int length = 0;

        if (!Deserialise(out length))
            return false;

        // Rejects a negative count or one needing more bytes than remain; integer division by 2
        // turns bytes into whole chars. The 4-byte count has already been consumed when this
        // fails.
        if (length < 0 || GetRemainingDataSize() / sizeof(char) < length)
            return false;

        StringBuilder stringBuilder = new StringBuilder();

        // One array copy serves the whole loop instead of one per char.
        byte[] bytes = m_buffer.ToArray();
        for (int charIndex = 0; charIndex < length; ++charIndex)
        {
            stringBuilder.Append(BitConverter.ToChar(bytes, m_deserialiseIndex));
            m_deserialiseIndex += sizeof(char);
        }

        value = stringBuilder.ToString();

        return true;
    }

    public override bool Deserialise(out Vector2 value)
    {
        // Zeroing first keeps the out value fully assigned if reading x fails and the method
        // returns early.
        value.x = 0;
        value.y = 0;

        // If y then fails, x has already been read and the cursor has moved four bytes.
        if (!Deserialise(out value.x))
            return false;

        if (!Deserialise(out value.y))
            return false;

        return true;
    }

    public override bool Deserialise(out Vector2 value, int decimalPrecision)
    {
        value.x = 0;
        value.y = 0;

        if (!Deserialise(out value.x, decimalPrecision))
            return false;

        if (!Deserialise(out value.y, decimalPrecision))
            return false;

        return true;
    }

    public override bool Deserialise(out FixVector3 value)
    {
        value.x = FixMath.NET.Fix64.Zero;
        value.y = FixMath.NET.Fix64.Zero;
        value.z = FixMath.NET.Fix64.Zero;

        if (!Deserialise(out value.x))
            return false;
        if (!Deserialise(out value.y))
            return false;
        if (!Deserialise(out value.z))
            return false;

        return true;
    }

    public override void Clear()
    {
        // Resetting the cursor together with the buffer keeps it within the new, empty data.
        m_deserialiseIndex = 0;
        m_buffer.Clear();
    }

    public override void Initialise(byte[] newData)
    {
        // Clears first so old bytes and the old cursor do not carry into the new read; null leaves
        // an empty buffer.
        Clear();

        if (newData != null)
            m_buffer.AddRange(newData);
    }

    public override int GetDataSize()
    {
        return m_buffer.Count;
    }

    public override int GetRemainingDataSize()
    {
        // Bytes still unread; every primitive reader compares against this before touching the
        // buffer.
        return GetDataSize() - m_deserialiseIndex;
    }

    public override byte[] GetData()
    {
        // Returns a copy of all written bytes, however far reading has got.
        return m_buffer.ToArray();
    }
}
