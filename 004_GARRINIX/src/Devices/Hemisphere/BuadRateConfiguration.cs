/*
 * Offers the Hemisphere receiver's serial baud rate as a single pick list. Refresh reads the
 * active configuration, re-sending Jshow when it is missing or expired, and selects the item equal
 * to JshowCommand.GetBaudRate. Save changes the rate only when the selection differs from the
 * current one. It then expires the cached active configuration so the next read queries the
 * receiver again.
 */
using System;
using System.Linq;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Hemisphere
{
    internal class BuadRateConfiguration : ReceiverConfiguration
    {
        public BuadRateConfiguration() : base(HemisphereConfigurations.BaudRate)
        {
            this.DisplayName = Resources.BaudRate;
            this.Parameters.Add(new BaudRateParameter(this));
            this.Description = "Change Baud Rate for Serial Port only.";
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            var configurationForPort = GetJShowActiveConfigurationCommand(receiver);

            // A Jshow that is still missing or expired after the resend leaves the current
            // selection unchanged.
            if (configurationForPort == null || configurationForPort.Expired)
            {
                receiver.Logger.Error("Failed to refresh baud rate", new Exception());
                return;
            }
            var currentRate = GetCurrentRate(configurationForPort, receiver);

            var parameter = ((BaudRateParameter) Parameters.First());
            // If no item equals the current rate, the previous selection stays.
            foreach (var item in parameter.AvailableItems)
            {
                if ((BaudRate)item.Item == currentRate)
                {
                    parameter.SelectedItem = item;
                    break;
                }
            }
        }

        private JshowCommand GetJShowActiveConfigurationCommand(IGnssReceiver receiver)
        {
            var configurationForPort = ((HemisphereReceiver) receiver).GetValidActiveConfiguration(false);
            // The cached configuration is reused while valid. When it is null, the shared
            // HemisphereCommands.Jshow is sent instead. The returned command can still be expired
            // if that send did not complete.
            if (configurationForPort == null || configurationForPort.Expired)
            {
                configurationForPort = configurationForPort ?? HemisphereCommands.Jshow;
                receiver.SendCommand(configurationForPort, true);
            }

            return configurationForPort;
        }

        private static BaudRate GetCurrentRate(JshowCommand configurationForPort, IGnssReceiver receiver)
        {
            if (configurationForPort == null || configurationForPort.Expired)
            {
                // Without a valid response the rate is Unspecified. On Save, any selected rate
                // other than Unspecified then counts as a change and is sent.
                return BaudRate.Unspecified;
            }
            var response = configurationForPort.Response;
            var hReceiver = receiver as HemisphereReceiver;
            return JshowCommand.GetBaudRate(response, hReceiver);
        }

        public override void Save(IGnssReceiver receiver)
        {
            var hReceiver = receiver as HemisphereReceiver;
            var current = GetCurrentRate(GetJShowActiveConfigurationCommand(receiver), receiver);
            // An item must be selected: SelectedItem is dereferenced without a null check.
            var next = (BaudRate) ((BaudRateParameter) Parameters.First()).SelectedItem.Item;
            
            if (current != next)
            {
                // When the port being configured is the connected one, the change goes through
                // UpdateBaudRate instead of a plain JBaud configuration command.
                if(hReceiver.IsConfiguringConnectedPort)
                {
                    hReceiver.UpdateBaudRate(next);
                }
                else
                {
                    hReceiver.SendConfigurationCommand(HemisphereCommands.JBaud.AtRate(next), true);
                }

                // Expiring the configuration makes the next Refresh or Save fetch Jshow again
                // instead of reading the old rate.
                hReceiver.ExpireActiveConfiguration();
            }
            else
            {
                receiver.Logger.DebugFormatted("The baud rate is already set at {0}", current);
            }
        }
    }
}
