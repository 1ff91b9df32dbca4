/*
 * Builds a readable text form of the same values the binary serialiser writes, each value followed
 * by a pipe, to be read back through GetString. Only writing works: every Deserialise overload
 * sets a default value and returns false, GetRemainingDataSize is always 0 and GetData returns
 * null. Initialise ignores its data and only empties the text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class StringSerialiser : IBinarySerialiser
{
    /// <summary>
    /// Accumulates the text; only Clear and Initialise empty it.
    /// </summary>
    StringBuilder m_StringBuilder = new StringBuilder();

    public StringSerialiser()
    {
    }

    public override void Serialise(byte value)
    {
        m_StringBuilder.Append(value);
        m_StringBuilder.Append("|");
    }

    public override void Serialise(byte[] value)
    {
        // Null or empty arrays write "0|" through the byte overload.
        if(value == null || value.Length == 0)
        {
            Serialise((byte)0);
            return;
        }
        for (int i = 0; i < value.Length; ++i)
        {
            // Each element is quoted and followed by a comma, so {7, 9} becomes '7','9',| .
            m_StringBuilder.AppendFormat("'{0}',", value[i]);
        }
        m_StringBuilder.Append("|");
    }

    public override void Serialise(int value)
    {
        m_StringBuilder.Append(value);
        m_StringBuilder.Append("|");
    }

    public override void Serialise(uint value)
    {
        m_StringBuilder.Append(value);
        m_StringBuilder.Append("|");
    }

    public override void Serialise(bool value)
    {
        // Lower-case literals are used rather than bool's own text, which would be True or False.
        m_StringBuilder.Append(value ? "true" : "false");
        m_StringBuilder.Append("|");
    }

    public override void Serialise(FixMath.NET.Fix64 value)
    {
        // Relies on Fix64's own string conversion.
        m_StringBuilder.Append(value);
        m_StringBuilder.Append("|");
    }

    public override void Serialise(float value)
    {
        m_StringBuilder.Append(value);
        m_StringBuilder.Append("|");
    }

    public override void Serialise(float value, int decimalPrecision)
    {
        // As in the binary form, scales and floors to an int: 2.5f at precision 10 writes 25|.
        Serialise(Mathf.FloorToInt(value * decimalPrecision));
    }

    public override void Serialise(string value)
    {
        m_StringBuilder.Append(value);
        m_StringBuilder.Append("|");
    }

    public override void Serialise(Vector2 value)
    {
        // Components are comma-separated inside one pipe-delimited field, e.g. 1,2| .
        m_StringBuilder.AppendFormat("{0},{1}", value.x, value.y);
        m_StringBuilder.Append("|");
    }

    public override void Serialise(Vector2 value, int decimalPrecision)
    {
        // Produces the same text as the overload without precision; decimalPrecision does not
        // change the output.
        m_StringBuilder.AppendFormat("{0},{1}", value.x, value.y);
        m_StringBuilder.Append("|");
    }

    public override void Serialise(FixVector3 value)
    {
        m_StringBuilder.AppendFormat("{0},{1},{2}", value.x, value.y, value.z);
        m_StringBuilder.Append("|");
    }

    public override bool Deserialise(out byte value)
    {
        value = 0;
        return false;
    }

    public override bool Deserialise(out byte[] value)
    {
        value = null;
        return false;
    }

    public override bool Deserialise(out int value)
    {
        value = 0;
        return false;
    }

    public override bool Deserialise(out uint value)
    {
        value = 0;
        return false;
    }

    public override bool Deserialise(out bool value)
    {
        value = false;
        return false;
    }

    public override bool Deserialise(out FixMath.NET.Fix64 value)
    {
        value = FixMath.NET.Fix64.Zero;
        return false;
    }

    public override bool Deserialise(out float value)
    {
        value = 0.0f;
        return false;
    }

    public override bool Deserialise(out float value, int decimalPrecision)
    {
        value = 0.0f;
        return false;
    }

    public override bool Deserialise(out string value)
    {
        value = string.Empty;
        return false;
    }

    public override bool Deserialise(out Vector2 value)
    {
        value.x = 0;
        value.y = 0;
        return false;
    }

    public override bool Deserialise(out Vector2 value, int decimalPrecision)
    {
        value.x = 0;
        value.y = 0;
        return false;
    }

    public override bool Deserialise(out FixVector3 value)
    {
        value.x = FixMath.NET.Fix64.Zero;
        value.y = FixMath.NET.Fix64.Zero;
        value.z = FixMath.NET.Fix64.Zero;
        return false;
    }

    public override void Clear()
    {
        // Removing the whole range empties the builder while keeping the same object for reuse.
        m_StringBuilder.Remove(0, m_StringBuilder.Length);
    }

    public override void Initialise(byte[] newData)
    {
        // newData is not read; this only resets the text.
        Clear();
    }

    public override int GetDataSize()
    {
        return m_StringBuilder.Length;
    }

    public override int GetRemainingDataSize()
    {
        // Nothing written here can be read back, so no data ever remains.
        return 0;
    }

    public override byte[] GetData()
    {
        return null;
    }

    public string GetString()
    {
        // The only way to get the written text out, since GetData returns null.
        return m_StringBuilder.ToString();
    }
}
