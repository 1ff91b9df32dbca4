using System;

namespace Ixrero.Analytics
{
	[Serializable]
	public class TimedEvent
	{
		/// <summary>
		/// Taken from the counter when the timed event begins.
		/// </summary>
		public int sequence_id_start;	// Gets generated from the counter on begin
		/// <summary>
		/// Taken from the counter when the timed event ends.
		/// </summary>
		public int sequence_id_end;		// Gets the generated from the counter on end

		public float duration;

		[NonSerialized]
		internal	float		m_startTime;
	}
}
