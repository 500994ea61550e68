using System;

namespace GARRINIX.Nmea
{
	/// <summary>
	/// Pairs a parsed GGA sentence with the local time it arrived.
	/// </summary>
	public class NmeaGgaStringEventArgs : EventArgs
	{
		public NmeaGgaStringEventArgs(NmeaStringGga ggaString, DateTime? localReceiveTime)
		{
			GgaString = ggaString;
			LocalReceiveTime = localReceiveTime;
		}

		/// <summary>
		/// Gets when the event was called (local machine time)
		/// </summary>
		public DateTime? LocalReceiveTime { get; private set; }

		public NmeaStringGga GgaString { get; private set; }
	}
}
