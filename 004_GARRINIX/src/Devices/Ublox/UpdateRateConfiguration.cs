/*
 * Offers the u-blox update rate as a single pick list. Refresh polls the measurement rate and
 * selects the rate converted from its milliseconds. Save sends a ConfigureRateCommand with the
 * selected rate. MaximumRate, when set, removes every rate above it from the eligible items.
 */
using System;
using System.Linq;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Ublox
{
    internal class UpdateRateConfiguration : ReceiverConfiguration
    {
        public UpdateRateConfiguration() : base(1)
        {
            this.DisplayName = Resources.UpdateRate;
            this.Description = Resources.UpdateRateDescription;
            this.Parameters.Add(new ReceiverUpdateRateParameter(this));
        }

        public override void Save(IGnssReceiver receiver)
        {
            var param = (ReceiverUpdateRateParameter) Parameters.First();
            // With nothing selected, a warning is logged and no command is sent.
            if (param.SelectedItem == null)
            {
                receiver.Logger.Warn("No update rate selected to save");
                return;
            }

            var cmd = new ConfigureRateCommand((ReceiverUpdateRates) param.SelectedItem.Item);
            receiver.SendCommand(cmd, true);
        }

        internal class ReceiverUpdateRateParameter : EnumPickListConfigurationParameter<ReceiverUpdateRates>
        {
            private readonly UpdateRateConfiguration _updateRateConfig;

            public ReceiverUpdateRateParameter(UpdateRateConfiguration parent) : base(parent)
            {
                _updateRateConfig = parent;
            }

            /// <summary>
            /// Items above MaximumRate are excluded first, compared by the enum's underlying
            /// values. The remaining items are limited to 1, 2, 5, 10 and 20 Hz, so Zero, Four and
            /// FiveSeconds never appear.
            /// </summary>
            protected override bool IsEligible(PickListItem value, ReceiverUpdateRates enumValue)
            {
                if (_updateRateConfig.MaximumRate.HasValue)
                {
                    if (enumValue > _updateRateConfig.MaximumRate.Value)
                    {
                        return false;
                    }
                }
                switch (enumValue)
                {
                    case ReceiverUpdateRates.One:
                    case ReceiverUpdateRates.Two:
                    case ReceiverUpdateRates.Five:
                    case ReceiverUpdateRates.Ten:
                    case ReceiverUpdateRates.Twenty:
                        return true;
                    default:
                        return false;
                }
            }

            protected override string GetDisplayValue(ReceiverUpdateRates type)
            {
                // Labels also exist for the ineligible members, so a display value is available
                // for every member listed here. Any other value throws.
                switch (type)
                {
                    case ReceiverUpdateRates.Zero:
                        return Resources.Off;
                    case ReceiverUpdateRates.One:
                        return Resources.Rate1Hz;
                    case ReceiverUpdateRates.Two:
                        return Resources.Rate2Hz;
                    case ReceiverUpdateRates.Four:
                        return Resources.Rate4Hz;
                    case ReceiverUpdateRates.Five:
                        return Resources.Rate5Hz;
                    case ReceiverUpdateRates.Ten:
                        return Resources.Rate10Hz;
                    case ReceiverUpdateRates.Twenty:
                        return Resources.Rate20Hz;
                    case ReceiverUpdateRates.FiveSeconds:
                        return Resources.Rate5Sec;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(type), type, null);
                }
            }
        }

        /// <summary>
        /// Null means no cap on the offered rates.
        /// </summary>
        public ReceiverUpdateRates? MaximumRate { get; set; }

        public override void Refresh(IGnssReceiver receiver)
        {
            var cmd = new PollUpdateRate();
            receiver.SendCommand(cmd, true);
            // When the poll returns no measurement rate, the current selection is left unchanged.
            if (cmd.MeasurementRate.HasValue)
            {
                var currentRate = ReceiverUpdateRateExtensions.FromMilliseconds(cmd.MeasurementRate.Value);
                ((ReceiverUpdateRateParameter)this.Parameters.First()).Select(currentRate);
            }
        }
    }
}
