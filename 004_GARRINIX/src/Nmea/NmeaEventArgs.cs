using System;
using System.Collections.Generic;

namespace GARRINIX.Nmea
{
	/// <summary>
	/// Event Arguments for holding a parsed(ish) NMEA string.
	/// </summary>
	public sealed class NmeaEventArgs : EventArgs
	{
		/// <summary>
		/// Creates an instance of the NmeaEventArgs class.
		/// </summary>
		public NmeaEventArgs(DateTime? timeStamp, IEnumerable<string> nmeaString, byte[] rawData = null, DateTime? localReceiveTime = null)
		{
			TimeStamp = timeStamp;
			// Copies the sequence into a new list, so later changes to the source do not show
			// here. A null sequence becomes an empty list.
			NmeaStrings = nmeaString != null ? new List<string>(nmeaString) : new List<string>();
			RawData = rawData;
			LocalReceiveTime = localReceiveTime;
		}
	
		/// <summary>
		/// A null sentence leaves NmeaStrings empty rather than holding a null entry.
		/// </summary>
		public NmeaEventArgs(string nmeaString, DateTime? timestamp = default, DateTime? localReceiveTime = default, byte[] rawData = null)
		{
			TimeStamp = timestamp;
			NmeaStrings = new List<string>();
			LocalReceiveTime = localReceiveTime;
			if (nmeaString != null)
			{
				NmeaStrings.Add(nmeaString);
			}

			RawData = rawData;
		}

		/// <summary>
		/// Overload that takes rawData as the second argument. It passes it on by position, so the
		/// order of the two DateTime? arguments must stay matched.
		/// </summary>
		public NmeaEventArgs(string nmeaString, byte[] rawData, DateTime? timestamp = default, DateTime? localReceiveTime = default)
			: this(nmeaString, timestamp, localReceiveTime, rawData)
        {

        }	

		/// <summary>
		/// Creates event args that carry only a <see cref="Message"/>; NmeaStrings is empty.
		/// </summary>
		public NmeaEventArgs()
		{
			NmeaStrings = new List<string>();
		}

		/// <summary>
		/// Gets the raw nmea strings contained in these event args.
		/// </summary>
		public IList<string> NmeaStrings { get; private set; }
		
		/// <summary>
		/// Gets or sets the timestamp of the event.
		/// </summary>		
		public DateTime? TimeStamp { get; private set; }

		/// <summary>
		/// Gets or sets the note/message for this event.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Gets or sets when the event was called (local machine time)
		/// </summary>
		public DateTime? LocalReceiveTime { get; private set; }

		/// <summary>
		/// Gets raw data from device
		/// </summary>
		public byte[] RawData { get; private set; }
	}
}
