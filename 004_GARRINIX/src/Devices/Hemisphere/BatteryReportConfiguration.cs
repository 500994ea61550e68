/*
 * Exposes the receiver's battery report rate as a single pick-list parameter and moves it to and
 * from the receiver with the "BAT" config command. Refresh asks for the current rate through
 * FetchReportRate, turns the returned Hz value into a BatteryReportRate and selects the item whose
 * display text matches it. Save sends the selected rate as a Hz string, or "0" when nothing is
 * selected.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere.PELNERO;

namespace GARRINIX.Devices.Hemisphere
{
    public class BatteryReportConfiguration : ReceiverConfiguration
    {
        private IGnssReceiver _receiver;
        private BatteryReportRateParameter _rateParameter;
        private readonly AutoResetEvent _dataReceived = new AutoResetEvent(false);
        private readonly StringBuilder _receivedData = new StringBuilder();

        public BatteryReportConfiguration() : base(HemisphereConfigurations.BatteryReport)
        {
            DisplayName = "Battery Status Sentence";
            Description = "Enable, disable, or change the frequency of battery report sentences.";
            _rateParameter = new BatteryReportRateParameter(this);
            Parameters.Add(_rateParameter);
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            var rateValue = FetchReportRate(receiver);

            // FetchReportRate returns -1 only when the reply could not be parsed. A failed send
            // throws instead, so that case never reaches this check.
            if (rateValue < 0)
            {
                receiver.Logger.Error("Failed to refresh battery report rate");
                return;
            }

            var rate = BatteryReportRateExtensions.FromHz(rateValue);
            // Items are matched on display text, not on the enum value. If no item matches,
            // FirstOrDefault clears the selection to null.
            _rateParameter.SelectedItem = _rateParameter.AvailableItems
                .FirstOrDefault(d => d.DisplayName == rate.ToDisplayString());
        }

        public override void Save(IGnssReceiver receiver)
        {
            var reportRateValue = _rateParameter.SelectedItem?.Item is BatteryReportRate reportRateParameter
                ? reportRateParameter.AsHzString()
                : null;

            // With no selection, or an item that is not a BatteryReportRate, the command is sent
            // with "0".
            reportRateValue = reportRateValue == null ?
                "0" : reportRateValue;

            var cmd = new ConfigCommand("BAT", reportRateValue);

            receiver.SendCommand(cmd, true);

            Thread.Sleep(100);
        }

        private double FetchReportRate(IGnssReceiver receiver)
        {
            // A null value makes this a query. The reply is then read back from the same command
            // object's Value and RawResponse.
            var cmd = new ConfigCommand("BAT", null);

            var result = receiver.SendCommand(cmd, true);

            // A failed send is retried once, and the method throws only when both attempts fail.
            if (!result.CompletedSuccessfully)
            {
                result = receiver.SendCommand(cmd, true);
            }

            if (!result.CompletedSuccessfully)
            {
                throw new Exception("Failed to fetch battery report rate.");
            }

            // The reply is parsed with the invariant culture, allowing exponents and thousands
            // separators. For example, "0.5" gives 0.5 and "1,000" gives 1000.
            if (double.TryParse(cmd.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var responseValue))
            {
                return responseValue;
            }

            receiver.Logger.Error("Failed to parse battery report response: " + cmd.RawResponse);
            return -1;
        }
    }
}
