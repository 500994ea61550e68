/*
 * Event arguments that carry one BatteryInfo value, fixed at construction.
 */
using System;

namespace GARRINIX.Nmea
{
	public class BatteryInfoReceivedEventArgs : EventArgs
	{
		public BatteryInfo BatteryInfo { get; }

		public BatteryInfoReceivedEventArgs(BatteryInfo batteryInfo)
		{
			BatteryInfo = batteryInfo;
		}
	}
}
