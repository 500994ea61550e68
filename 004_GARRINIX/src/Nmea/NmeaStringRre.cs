using System;
using System.Collections.Generic;

namespace GARRINIX.Nmea
{
	/// <summary>
	/// Trimble[TM]-defined sentence for range residuals, includes VEP and HEP calculations
	/// </summary>
	public class NmeaStringRre : NmeaString
	{
		public int? NumberOfSattelites { get; private set; }

		private readonly Dictionary<int, double> _rangeResiduals = new Dictionary<int, double>();

		public IReadOnlyDictionary<int, double> RangeResiduals
		{
			get { return _rangeResiduals; }
		}

		public double? VerticalErrorEstimate { get; set; }
		public double? HorizontalErrorEstimate { get; set; }

		protected override void ParseData(string[] data)
		{
			if (data.Length < 6)
				return;


			//RM S27 5.544  0
			//RM S24 7.358  1
			//RM S25-1.892  2
			//RM S28 0.278  3
			//RM S29-3.513  4
			//RM S26-0.789  5
			//RM S02-1.895  6
			//RM S17 3.123  7
			//RM S10-2.013  8
			//RM S15 1.084  9
			//RM H13 1.022  10
			//RM V14

			//$PSLXFR,1   //1=Range Residuals
			//,2			//Number of Satellites with Residuals
			//,27			//1st Satelite Number
			//,5.544		//Residual
			//,24			
			//,7.358	 
			//,25
			//,-1.892
			//,28
			//,0.278
			//,29
			//,-3.513
			//,26
			//,-0.789
			//,02
			//,-1.895
			//,17
			//,3.123
			//,10
			//,-2.013
			//,15
			//,1.084
			//,13		//Last Satelite Number	(Satelite Numbers can be 1 or 2 digits)
			//,1.022	//Horizontal Error in Meters
			//,14		//Vertical Error in Meters

			//*6F

			NumberOfSattelites = GetInt(data[0]);

			var currentIndex = 0; 

			// Field 0 gives the count, and each satellite then takes an id and a residual. With a
			// count of 2 the pairs are at indexes 1-2 and 3-4. A null count makes the comparison
			// false, so no pair is read.
			while (currentIndex < NumberOfSattelites * 2) // 2 fields (SatId, Residual) per sattelite 
			{										
				var satId = GetInt(data[currentIndex + 1]);

				// Ids that are empty or zero are skipped. TryAdd keeps the first residual when an
				// id repeats.
				if (satId != null && satId != 0)
				{
					var residual = GetDouble(data[currentIndex + 2]);
					if (residual != null)
						_rangeResiduals.TryAdd(satId.Value, residual.Value);
				}

				currentIndex += 2;
			}

			// Both estimates are always taken from the last two fields, whatever the count.
			HorizontalErrorEstimate = GetDouble(data[data.Length - 2]);
			VerticalErrorEstimate = GetDouble(data[data.Length - 1]);
		}

		public NmeaStringRre(string talker, string message, string data, int checksum)
			: base(talker, message, data, checksum)
		{
		}
	}
}
