/*
 * Event arguments that carry one parsed NmeaStringJascD1 sentence, set in the constructor and
 * read-only afterwards.
 */
using GARRINIX.Nmea;
using System;

namespace GARRINIX.Nmea
{
	public class AtlasDiagnosticInfoRecievedEventArgs : EventArgs
	{
		public NmeaStringJascD1 NmeaStringJascD1 { get; }

		public AtlasDiagnosticInfoRecievedEventArgs(NmeaStringJascD1 nmeaStringJascD1)
		{
			NmeaStringJascD1 = nmeaStringJascD1;
		}
	}
}
