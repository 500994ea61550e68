/*
 * Sends a JK request, optionally with a suffix, and records the first three reply fields as raw
 * code strings while echoing every field into a builder. ResponseString reassembles the reply from
 * that builder, and SubscriptionsExpirationDate and GetFeatureSubscriptions both interpret the
 * first code.
 */
using System;
using System.Text;

namespace GARRINIX.Devices.Hemisphere
{
	public class JkCommand : HemisphereAsciiCommand
	{
        public const string ID = "JK";
		/// <summary>
		/// Collects each parsed field followed by a comma; it is never cleared, so it holds every
		/// field this instance has parsed.
		/// </summary>
		private StringBuilder _replyBuilder = new StringBuilder();

		public JkCommand(string fixedResponse = null) : base("JK", "$JK\r\n")
		{
			this.Timeout = TimeSpan.FromSeconds(3);
            if (fixedResponse != null) { this.FixedResponse = fixedResponse; }
        }

        public JkCommand(string additionalInfo, string fixedResponse = null) : base($"{ID}{additionalInfo}", $"${ID}{additionalInfo}\r\n")
        {
            this.Timeout = TimeSpan.FromSeconds(3);
            if (fixedResponse != null) { this.FixedResponse = fixedResponse; }
        }

        public string SubscriptionsExpirationDateCode { get; private set; }
		public string ActivationsAndSubscriptionsCode { get; private set; }
		public string DowngradeCode { get; private set; }

		public override System.Collections.Generic.Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
		{
			throw new NotImplementedException();
		}

		public override string ResponseString
		{
			// The trailing comma is removed, so fields "A" and "B" yield "$>JK,A,B"; with nothing
			// parsed the result is "$>JK,".
			get => $@"$>JK,{(_replyBuilder.Length > 0 ? _replyBuilder.ToString().Remove(_replyBuilder.Length - 1) : string.Empty)}";
		}
		public DateTime SubscriptionsExpirationDate
		{
			get
			{
				// Uses the current culture; if the code is null or doesn't parse, the result is
				// DateTime.MinValue.
				DateTime.TryParse(this.SubscriptionsExpirationDateCode, out var dateTime);
				return dateTime;
			}
		}

		public SubscriptionFeatures GetFeatureSubscriptions()
		{
			// Only the last two characters are read, as a decimal number cast to flags; a code of
			// at least eight characters ending in "03" gives flag value 3, and shorter codes or
			// non-numeric endings give None.
			if (this.SubscriptionsExpirationDateCode == null || this.SubscriptionsExpirationDateCode.Length < 8) return SubscriptionFeatures.None;

			if (Int32.TryParse(this.SubscriptionsExpirationDateCode.Substring(this.SubscriptionsExpirationDateCode.Length - 2, 2), out int subscriptions))
				return (SubscriptionFeatures)subscriptions;
			else
				return SubscriptionFeatures.None;
		}

		protected override bool OnFieldParsed(string fieldData, int fieldIndex, SELVEREN.Common.Logging.ILogger logger)
		{
			_replyBuilder.Append(fieldData);
			_replyBuilder.Append(",");
			
			// Fields after index 2 still reach the builder but are reported as not consumed.
			switch (fieldIndex)
			{
				case 0:
					this.SubscriptionsExpirationDateCode = fieldData;
					return true;
				case 1:
					this.ActivationsAndSubscriptionsCode = fieldData;
					return true;
				case 2:
					this.DowngradeCode = fieldData;
					return true;
				default:
					return false;
			}
		}
	}
}
