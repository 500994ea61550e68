using System;

namespace GARRINIX.Nmea
{
	/// <summary>
	/// <para>Information of Jupiter battery</para>
	/// <para>$PJSI
	///		,103535.600
	///		,2
	///		,27
	///		,0
	/// </para>
	/// <list type="number">
	/// <item>Message Type: PJSI</item>
	/// <item>UTC time of message (who care, uses gps utc instead) hhmmss.ss</item>
	/// <item>Battery Id: Battery Serial Number</item>
	/// <item>Battery % (not sure if this is % fully or % left)</item>
	/// <item>Battery Status Flag: 
	/// 0=Normal Operation, 1=Charging, 2=No Charging, 4=Reserved</item>
	/// </list>
	/// </summary>
	public class NmeaStringPjsi : NmeaString
	{
		public DateTime? UtcTime { get; private set; }
		public string PelneroMsgType { get; private set; }
		public int BatteryId { get; private set; }
		public int BatteryPercentage { get; private set; }
		public int BatteryStatus { get; private set; }
		public string CheckSum { get; private set; }

		public NmeaStringPjsi(string talker, string message, string data, int checksum)
			: base(talker, message, data, checksum)
		{
			
		}

		/// <summary>
		/// Index 0 is the message type and index 1 the time. The battery id, percentage and status
		/// follow at indexes 2 to 4. A number that does not parse is stored as 0, so a real 0
		/// cannot be told apart from a bad field.
		/// </summary>
		protected override void ParseData(string[] data)
		{
			var length = data.Length;

			if (length >= 1)
			{
				PelneroMsgType = data[0];
			}
			if (length >= 2)
			{
				UtcTime = GetUtcTime(data[1]);
			}
			if (length >= 3)
			{
				int batteryId = 0;
				int.TryParse(data[2], out batteryId);
				BatteryId = batteryId;
			}
			if (length >= 4)
			{
				int batteryPercentage = 0;
				int.TryParse(data[3], out batteryPercentage);
				BatteryPercentage = batteryPercentage;
			}
			if (length >= 5)
			{
				int batteryStatus = 0;
				int.TryParse(data[4], out batteryStatus);
				BatteryStatus = batteryStatus;
			}
			if (length >= 6)
			{
				CheckSum = data[5];
			}
		}
	}
}
