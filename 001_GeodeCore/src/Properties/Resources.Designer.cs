// Strongly-typed access to the strings of Resources.resx, in the shape of a resource designer
// class. A string added to the .resx needs its property here as well.
using System.Globalization;
using System.Resources;

namespace Geode.Core.Properties
{
    /// <summary>
    /// A strongly-typed resource class for looking up localized strings.
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Geode.Core.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all resource lookups
        /// using this strongly typed resource class.
        /// </summary>
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Looks up a localized string similar to: A receiver must be set up before you continue. Select a device from the list.
        /// </summary>
        public static string ADeviceMustBeConfiguredMessage => ResourceManager.GetString("ADeviceMustBeConfiguredMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Altitude
        /// </summary>
        public static string Altitude => ResourceManager.GetString("Altitude", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Applying profile {0}...
        /// </summary>
        public static string ApplyingProfileProgressMessage => ResourceManager.GetString("ApplyingProfileProgressMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Bluetooth Configured
        /// </summary>
        public static string BluetoothConfigurationSuccess => ResourceManager.GetString("BluetoothConfigurationSuccess", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Bluetooth Discovery Failed
        /// </summary>
        public static string BluetoothDiscoveryFailed => ResourceManager.GetString("BluetoothDiscoveryFailed", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Bluetooth permission was denied. Allow the app to use Bluetooth in the system...
        /// </summary>
        public static string BluetoothPermissionDeniedMessage => ResourceManager.GetString("BluetoothPermissionDeniedMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Cancel
        /// </summary>
        public static string Cancel => ResourceManager.GetString("Cancel", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Commands cannot be sent while the terminal is paused. Resume the terminal and...
        /// </summary>
        public static string CannotSendCommandTerminalPaused => ResourceManager.GetString("CannotSendCommandTerminalPaused", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Change Connection
        /// </summary>
        public static string ChangeConnection => ResourceManager.GetString("ChangeConnection", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Clear All Waypoints
        /// </summary>
        public static string ClearAllWaypoints => ResourceManager.GetString("ClearAllWaypoints", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Remove all waypoints from the screen?
        /// </summary>
        public static string ClearAllWaypointsConfirmationMessage => ResourceManager.GetString("ClearAllWaypointsConfirmationMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Close
        /// </summary>
        public static string Close => ResourceManager.GetString("Close", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Command {0} Timed Out
        /// </summary>
        public static string CommandTimeout => ResourceManager.GetString("CommandTimeout", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: No reply to {0} after {1:N0} ms.
        /// </summary>
        public static string CommandTimeoutMessageFormat => ResourceManager.GetString("CommandTimeoutMessageFormat", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Configuration Failed
        /// </summary>
        public static string ConfigurationFailed => ResourceManager.GetString("ConfigurationFailed", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Configure {0}
        /// </summary>
        public static string Configure_ => ResourceManager.GetString("Configure_", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The receiver was disconnected. Connect it again to change its settings.
        /// </summary>
        public static string ConfigureDisconnectedWarning => ResourceManager.GetString("ConfigureDisconnectedWarning", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Delete the profile "{0}"?
        /// </summary>
        public static string ConfirmDeleteMessage => ResourceManager.GetString("ConfirmDeleteMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Connect Device
        /// </summary>
        public static string ConnectDevice => ResourceManager.GetString("ConnectDevice", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Connecting to {0}...
        /// </summary>
        public static string ConnectingTo_Format => ResourceManager.GetString("ConnectingTo_Format", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Connection Failed
        /// </summary>
        public static string ConnectionFailed => ResourceManager.GetString("ConnectionFailed", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Correction Source
        /// </summary>
        public static string CorrectionSource => ResourceManager.GetString("CorrectionSource", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: No receiver data could be detected on the port. {0}
        /// </summary>
        public static string DataDetectionFailedError => ResourceManager.GetString("DataDetectionFailedError", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Dead Reckoning (Estimated)
        /// </summary>
        public static string DeadReckoning_Estimated => ResourceManager.GetString("DeadReckoning_Estimated", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Delete
        /// </summary>
        public static string Delete => ResourceManager.GetString("Delete", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Delete Profile
        /// </summary>
        public static string DeleteProfile => ResourceManager.GetString("DeleteProfile", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: {0} is set up on {1}.
        /// </summary>
        public static string DeviceConfigureSuccess => ResourceManager.GetString("DeviceConfigureSuccess", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The device was not found during discovery. It may be turned off or out of ran...
        /// </summary>
        public static string DeviceMayBeOutOfRangeMessage => ResourceManager.GetString("DeviceMayBeOutOfRangeMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Device Not Active?
        /// </summary>
        public static string DeviceNotActiveQuestion => ResourceManager.GetString("DeviceNotActiveQuestion", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Device Selection Required
        /// </summary>
        public static string DeviceSelectionRequired => ResourceManager.GetString("DeviceSelectionRequired", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: DGPS
        /// </summary>
        public static string DGPS => ResourceManager.GetString("DGPS", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: TCP server disabled.
        /// </summary>
        public static string DisabledTcpServer => ResourceManager.GetString("DisabledTcpServer", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Disconnecting...
        /// </summary>
        public static string Disconnecting => ResourceManager.GetString("Disconnecting", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Disconnection Failed
        /// </summary>
        public static string DisconnectionFailed => ResourceManager.GetString("DisconnectionFailed", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Discovery Failed
        /// </summary>
        public static string DiscoverFailed => ResourceManager.GetString("DiscoverFailed", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Discovering devices...
        /// </summary>
        public static string DiscoveringDevices_ => ResourceManager.GetString("DiscoveringDevices_", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Do you want to save your changes?
        /// </summary>
        public static string DoYouWantToSaveChanges => ResourceManager.GetString("DoYouWantToSaveChanges", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Do you want to save your changes to {0}?
        /// </summary>
        public static string DoYouWantToSaveChangesQuestion => ResourceManager.GetString("DoYouWantToSaveChangesQuestion", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: TCP server enabled at {0}.
        /// </summary>
        public static string EnabledTcpServerAtPlaceholder => ResourceManager.GetString("EnabledTcpServerAtPlaceholder", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Make sure Bluetooth is turned on and try again.
        /// </summary>
        public static string EnsureBluetoothIsTurnedOn => ResourceManager.GetString("EnsureBluetoothIsTurnedOn", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Enter the PIN for {0}
        /// </summary>
        public static string EnterDevicePin => ResourceManager.GetString("EnterDevicePin", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Enter PIN
        /// </summary>
        public static string EnterPin => ResourceManager.GetString("EnterPin", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Enter a profile name
        /// </summary>
        public static string EnterProfileName => ResourceManager.GetString("EnterProfileName", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Est. Horizontal Error
        /// </summary>
        public static string EstimatedHorizontalError => ResourceManager.GetString("EstimatedHorizontalError", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Estimated horizontal error: {0} {1}
        /// </summary>
        public static string EstimatedHorizontalErrorFormat => ResourceManager.GetString("EstimatedHorizontalErrorFormat", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Est. Vertical Error
        /// </summary>
        public static string EstimatedVerticalError => ResourceManager.GetString("EstimatedVerticalError", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Existing Connection
        /// </summary>
        public static string ExistingConnection => ResourceManager.GetString("ExistingConnection", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: {0} Failed
        /// </summary>
        public static string FailedFormat => ResourceManager.GetString("FailedFormat", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Could not set up a Bluetooth connection to {0}. Make sure the device is turne...
        /// </summary>
        public static string FailedToConfigureBluetooth => ResourceManager.GetString("FailedToConfigureBluetooth", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Could not set up a serial port for {0}. Make sure the device is paired.
        /// </summary>
        public static string FailedToConfigureBluetoothPort => ResourceManager.GetString("FailedToConfigureBluetoothPort", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Could not reconnect to the receiver after changing the baud rate.
        /// </summary>
        public static string FailedToConnectAfterBaudrateChange => ResourceManager.GetString("FailedToConnectAfterBaudrateChange", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: No receiver was detected at {0} baud.
        /// </summary>
        public static string FailedToConnectAfterBaudrateChangeFormat => ResourceManager.GetString("FailedToConnectAfterBaudrateChangeFormat", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Failed to detect the receiver after changing the baud rate
        /// </summary>
        public static string FailedToDetectAfterBaudrateChange => ResourceManager.GetString("FailedToDetectAfterBaudrateChange", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Could not disconnect from the current device.
        /// </summary>
        public static string FailedToDisconnect => ResourceManager.GetString("FailedToDisconnect", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Could not pair with {0}. Enter the device PIN to pair it.
        /// </summary>
        public static string FailedToPairMessage => ResourceManager.GetString("FailedToPairMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Failed to refresh {0}: {1}
        /// </summary>
        public static string FailedToRefresh__ => ResourceManager.GetString("FailedToRefresh__", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Failed to Send Command
        /// </summary>
        public static string FailedToSendCommand => ResourceManager.GetString("FailedToSendCommand", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Fatal Port Error
        /// </summary>
        public static string FatalPortError => ResourceManager.GetString("FatalPortError", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Save Unsuccessful
        /// </summary>
        public static string FileDataStore_Save_Save_Unsuccessful => ResourceManager.GetString("FileDataStore_Save_Save_Unsuccessful", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Save was unsuccessful because the file is inaccessible. Please try again.
        /// </summary>
        public static string FileDataStore_Save_Save_was_unsuccessful_due_to_file_being_inaccessible__Please_try_again_ => ResourceManager.GetString("FileDataStore_Save_Save_was_unsuccessful_due_to_file_being_inaccessible__Please_try_again_", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Fix
        /// </summary>
        public static string FixInfo => ResourceManager.GetString("FixInfo", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: F2
        /// </summary>
        public static string Float2DecimalPercisionFormat => ResourceManager.GetString("Float2DecimalPercisionFormat", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: From here to...
        /// </summary>
        public static string FromHereTo_ => ResourceManager.GetString("FromHereTo_", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Removed from the screen.
        /// </summary>
        public static string GeometryRemovedFromScreen => ResourceManager.GetString("GeometryRemovedFromScreen", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GPS
        /// </summary>
        public static string GPS => ResourceManager.GetString("GPS", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Heading
        /// </summary>
        public static string Heading => ResourceManager.GetString("Heading", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Hiding NMEA logging
        /// </summary>
        public static string HidingNmeaLogging => ResourceManager.GetString("HidingNmeaLogging", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: {0:N0} hours ago
        /// </summary>
        public static string HoursAgoFormat => ResourceManager.GetString("HoursAgoFormat", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Importing profile...
        /// </summary>
        public static string ImportingProfileProgressMessage => ResourceManager.GetString("ImportingProfileProgressMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Import Profile
        /// </summary>
        public static string ImportProfile => ResourceManager.GetString("ImportProfile", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Profile Import Failed
        /// </summary>
        public static string ImportProfileErrorCaption => ResourceManager.GetString("ImportProfileErrorCaption", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The profile could not be imported: {0}
        /// </summary>
        public static string ImportProfileErrorMessage => ResourceManager.GetString("ImportProfileErrorMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Invalid
        /// </summary>
        public static string Invalid => ResourceManager.GetString("Invalid", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Unsupported Device Type
        /// </summary>
        public static string InvalidDeviceClass => ResourceManager.GetString("InvalidDeviceClass", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: just now
        /// </summary>
        public static string JustNow => ResourceManager.GetString("JustNow", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Latitude
        /// </summary>
        public static string Latitude => ResourceManager.GetString("Latitude", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: {0}, {1}
        /// </summary>
        public static string LatitudeLongitudeFormat => ResourceManager.GetString("LatitudeLongitudeFormat", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Profiles Not Loaded
        /// </summary>
        public static string LoadingProfilesErrorCaption => ResourceManager.GetString("LoadingProfilesErrorCaption", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The profiles could not be loaded: {0}
        /// </summary>
        public static string LoadingProfilesErrorMessage => ResourceManager.GetString("LoadingProfilesErrorMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Longitude
        /// </summary>
        public static string Longitude => ResourceManager.GetString("Longitude", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Manual
        /// </summary>
        public static string Manual => ResourceManager.GetString("Manual", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Manual Waypoint
        /// </summary>
        public static string ManualWaypoint => ResourceManager.GetString("ManualWaypoint", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: {0:N0} min ago
        /// </summary>
        public static string MinAgoFormat => ResourceManager.GetString("MinAgoFormat", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: N/A
        /// </summary>
        public static string NA => ResourceManager.GetString("NA", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: No
        /// </summary>
        public static string No => ResourceManager.GetString("No", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: No Settings Available for {0}
        /// </summary>
        public static string NoConfigurationsError => ResourceManager.GetString("NoConfigurationsError", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: No Data Sent
        /// </summary>
        public static string NoDataSent => ResourceManager.GetString("NoDataSent", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: "{0}" was not sent: no receiver is connected.
        /// </summary>
        public static string NoEnabledSerialDevice => ResourceManager.GetString("NoEnabledSerialDevice", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: No GNSS devices were found.
        /// </summary>
        public static string NoGNSSDevicesFound => ResourceManager.GetString("NoGNSSDevicesFound", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: None
        /// </summary>
        public static string None => ResourceManager.GetString("None", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: OK
        /// </summary>
        public static string OK => ResourceManager.GetString("OK", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: 1 min ago
        /// </summary>
        public static string OneMinuteAgo => ResourceManager.GetString("OneMinuteAgo", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Pairing Failed
        /// </summary>
        public static string PairFailed => ResourceManager.GetString("PairFailed", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Pairing with {0} using PIN {1}...
        /// </summary>
        public static string PairingWithPinMessage => ResourceManager.GetString("PairingWithPinMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: PDOP
        /// </summary>
        public static string PDOP => ResourceManager.GetString("PDOP", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Pairing with {0} failed. Check the PIN and try again.
        /// </summary>
        public static string PinFailedMessage => ResourceManager.GetString("PinFailedMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Polygon
        /// </summary>
        public static string Polygon => ResourceManager.GetString("Polygon", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Port Configured
        /// </summary>
        public static string PortConfigurationSuccess => ResourceManager.GetString("PortConfigurationSuccess", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Port Error
        /// </summary>
        public static string PortError => ResourceManager.GetString("PortError", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: PPS
        /// </summary>
        public static string PPS => ResourceManager.GetString("PPS", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: PPS signal received at {0:HH:mm:ss.fff} UTC
        /// </summary>
        public static string PPSSignalReceived => ResourceManager.GetString("PPSSignalReceived", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Preferences
        /// </summary>
        public static string Preferences => ResourceManager.GetString("Preferences", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Profile Name
        /// </summary>
        public static string ProfileName => ResourceManager.GetString("ProfileName", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: No profile selected
        /// </summary>
        public static string ProfileNotSelected => ResourceManager.GetString("ProfileNotSelected", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Profiles
        /// </summary>
        public static string Profiles => ResourceManager.GetString("Profiles", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Receiver Disconnected
        /// </summary>
        public static string ReceiverDisconnected => ResourceManager.GetString("ReceiverDisconnected", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Receiver Error
        /// </summary>
        public static string ReceiverError => ResourceManager.GetString("ReceiverError", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Receiver Not Connected
        /// </summary>
        public static string ReceiverIsNotEnabled => ResourceManager.GetString("ReceiverIsNotEnabled", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Connect a receiver before sending commands.
        /// </summary>
        public static string ReceiverNotEnabledToSend => ResourceManager.GetString("ReceiverNotEnabledToSend", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Reconnection Failed
        /// </summary>
        public static string ReconnectionFailed => ResourceManager.GetString("ReconnectionFailed", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Refresh of {0} Failed
        /// </summary>
        public static string Refresh_Failed => ResourceManager.GetString("Refresh_Failed", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Remove
        /// </summary>
        public static string Remove => ResourceManager.GetString("Remove", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Retry
        /// </summary>
        public static string Retry => ResourceManager.GetString("Retry", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Retrying...
        /// </summary>
        public static string Retrying => ResourceManager.GetString("Retrying", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: RTK Fixed
        /// </summary>
        public static string RTKFix => ResourceManager.GetString("RTKFix", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: RTK Float
        /// </summary>
        public static string RTKFloat => ResourceManager.GetString("RTKFloat", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Satellites in Fix
        /// </summary>
        public static string SatellitesInFix => ResourceManager.GetString("SatellitesInFix", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Do you want to save your changes before leaving?
        /// </summary>
        public static string SaveChangesQuestion => ResourceManager.GetString("SaveChangesQuestion", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Saving...
        /// </summary>
        public static string Saving => ResourceManager.GetString("Saving", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Saving {0}...
        /// </summary>
        public static string Saving_ => ResourceManager.GetString("Saving_", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: {0:N0} sec ago
        /// </summary>
        public static string SecAgoFormat => ResourceManager.GetString("SecAgoFormat", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Serial Device Discovery Failed
        /// </summary>
        public static string SerialDeviceDiscoveryFailed => ResourceManager.GetString("SerialDeviceDiscoveryFailed", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Showing NMEA logging
        /// </summary>
        public static string ShowingNmeaLogging => ResourceManager.GetString("ShowingNmeaLogging", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Simulated
        /// </summary>
        public static string Simulated => ResourceManager.GetString("Simulated", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: {0} is set up on port {1}.
        /// </summary>
        public static string SuccessfullyConfiguredPort => ResourceManager.GetString("SuccessfullyConfiguredPort", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: TCP Server
        /// </summary>
        public static string TcpServer => ResourceManager.GetString("TcpServer", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: TCP Server Error
        /// </summary>
        public static string TcpServerError => ResourceManager.GetString("TcpServerError", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Capture
        /// </summary>
        public static string Terminal_Capture => ResourceManager.GetString("Terminal_Capture", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Terminal Is Paused
        /// </summary>
        public static string TerminalIsPaused => ResourceManager.GetString("TerminalIsPaused", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The command was empty.
        /// </summary>
        public static string TheCommandWasEmptyWarning => ResourceManager.GetString("TheCommandWasEmptyWarning", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: 3D
        /// </summary>
        public static string ThreeDimensional => ResourceManager.GetString("ThreeDimensional", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Track
        /// </summary>
        public static string Track => ResourceManager.GetString("Track", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: 2D
        /// </summary>
        public static string TwoDimensional => ResourceManager.GetString("TwoDimensional", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Unknown
        /// </summary>
        public static string Unknown => ResourceManager.GetString("Unknown", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: ? of {0}
        /// </summary>
        public static string UnknownOf_XFormat => ResourceManager.GetString("UnknownOf_XFormat", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Unsaved Changes
        /// </summary>
        public static string UnsavedChanges => ResourceManager.GetString("UnsavedChanges", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: WAAS
        /// </summary>
        public static string WAAS => ResourceManager.GetString("WAAS", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Waypoint
        /// </summary>
        public static string Waypoint => ResourceManager.GetString("Waypoint", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Waypoint Data Cleared
        /// </summary>
        public static string WaypointDataCleared => ResourceManager.GetString("WaypointDataCleared", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: {0} Waypoints Cleared
        /// </summary>
        public static string WaypointsCleared => ResourceManager.GetString("WaypointsCleared", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Yes
        /// </summary>
        public static string Yes => ResourceManager.GetString("Yes", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: 0 of {0}
        /// </summary>
        public static string ZeroOf_X => ResourceManager.GetString("ZeroOf_X", resourceCulture);
    }
}
