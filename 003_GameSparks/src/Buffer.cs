using UnityEngine;
using System.CodeDom;
using FixMath.NET;



// ------------
//	Purpose: Base type to represent all packets that are sent between peers
// ------------
public abstract class IPacket
{
	/// <summary>
	/// Lets the derived class return a type enum.
	/// </summary>
	/// <returns>The type enum.</returns>
	abstract public PacketFactory.PacketType GetTypeEnum();

	/// <summary>
	/// Serialize the specified serialiser.
	/// </summary>
	/// <param name="serialiser">Serialiser.</param>
	abstract public void Serialise(IBinarySerialiser serialiser);

	/// <summary>
	/// Deserialize the specified serialiser.
	/// </summary>
	/// <param name="serialiser">Serialiser.</param>
	abstract public bool Deserialise(IBinarySerialiser serialiser);

	/// <summary>
	/// Trigger packet type-specific events
	/// </summary>
	abstract public void TriggerReceivedEvent();
}

// ------------
//	Purpose: The base type to represent all packets that are fed into the network pipe. This
//	encapsulates all classes of types that derive from IPacket by converting them to/from binary
// ------------
public abstract class IBinarySerialiser
{
	// Takes the provided value and serialises it down
	public abstract void Serialise(byte value);
	/// <summary>
	/// Every overload used in Serialise needs its matching Deserialise overload, called in the same
	/// order with the same decimalPrecision. The byte stream carries no field tags, so any mismatch
	/// misreads every value after it.
	/// </summary>
	public abstract void Serialise(byte[] value);
	public abstract void Serialise(int value);
	public abstract void Serialise(uint value);
	public abstract void Serialise(bool value);
	public abstract void Serialise(Fix64 value);
	public abstract void Serialise(float value);
	/// <summary>
	/// The precision passed here must equal the one passed to the matching Deserialise call on the
	/// receiving side.
	/// </summary>
	public abstract void Serialise(float value, int decimalPrecision);
	public abstract void Serialise(string value);
	public abstract void Serialise(Vector2 value);
	public abstract void Serialise(Vector2 value, int decimalPrecision);
	public abstract void Serialise(FixVector3 value);

	// Sets the out value to be the next available value
	public abstract bool Deserialise(out byte value);
	/// <summary>
	/// Each Deserialise returns false when the next value cannot be read. Callers stop at the first
	/// false and drop the packet.
	/// </summary>
	public abstract bool Deserialise(out byte[] value);
	public abstract bool Deserialise(out int value);
	public abstract bool Deserialise(out uint value);
	public abstract bool Deserialise(out bool value);
	public abstract bool Deserialise(out Fix64 value);
	public abstract bool Deserialise(out float value);
	public abstract bool Deserialise(out float value, int decimalPrecision);
	public abstract bool Deserialise(out string value);
	public abstract bool Deserialise(out Vector2 value);
	public abstract bool Deserialise(out Vector2 value, int decimalPrecision);
	public abstract bool Deserialise(out FixVector3 value);

	public abstract void Clear();
	/// <summary>
	/// Loads received bytes so the Deserialise calls can read from the start of them.
	/// </summary>
	public abstract void Initialise(byte[] newData);
	/// <summary>
	/// CustomMessage.Serialize sends GetDataSize bytes of GetData as the payload.
	/// </summary>
	public abstract int GetDataSize();
	public abstract int GetRemainingDataSize();
	public abstract byte[] GetData();
}
