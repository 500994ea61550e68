/*
 * Shows the receiver's dynamic platform model as a pick list of UbloxPlatform values. Refresh
 * selects the item that matches the DynModel field of the navigation engine settings poll and
 * throws if that field is missing. Save sends the selection as the first argument of a navigation
 * engine settings command and passes null for the rest.
 */
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Commands;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Ublox
{
    class EnvironmentConfiguration : ReceiverConfiguration
    {
        public EnvironmentConfiguration() : base((byte) ConfigurationType.Environment)
        {
            DisplayName = Resources.Environment;
            Description = Resources.EnvironmentDescription;
            PickList = new UbloxPlatformPickList(this);
            Parameters.Add(PickList);
        }

        public UbloxPlatformPickList PickList { get; private set; }
        
        public override void Refresh(IGnssReceiver receiver)
        {
            PollNavigationEngineSettingsCommand response = ((UbloxReceiver) receiver).RetrieveEngineSettings();
            if (!response.DynModel.HasValue)
            {
                throw new ReceiverCommandFailedException(Resources.FailedToRefreshEnvironment);
            }
            UbloxPlatform item = response.DynModel.Value;
            PickList.Select(item);
        }

        public override void Save(IGnssReceiver receiver)
        {
            // With no selection, Save only logs a warning and returns, so nothing is sent and the
            // caller gets no exception.
            if (PickList.SelectedItem == null || PickList.SelectedItem.Item == null)
            {
                receiver.Logger.Warn("Failed to save environment setting because it was not selected");
                return;
            }
            NavigationEngineSettingsCommand command = new NavigationEngineSettingsCommand((UbloxPlatform)PickList.SelectedItem.Item, null, null, null, null);
            receiver.SendCommand(command, true);
        }
    }
}
