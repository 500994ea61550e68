/*
 * Provides the start/stop button that opens or closes the NTRIP correction stream through an
 * NtripController. It takes host, port, credentials and the GGA option from NtripConfiguration,
 * and the mount point from NtripMountPointsConfig. The button is enabled only while the mount
 * point group is valid and has no pending changes. That group forwards the connection
 * configuration's change events as well. The controller's Disconnected and StateChanged events
 * drive the button's checked state and its Start/Stop label.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Ntrip
{
    public class NtripStartConfig : ReceiverConfiguration
    {
        private readonly NtripController _controller;
        private readonly NtripConfiguration _ntripConfig;
        private readonly NtripMountPointsConfig _mountPointConfig;
        public const int NtripStartConfigKey = int.MinValue + 2;

        public NtripStartConfig(NtripController controller, NtripConfiguration ntripConfig, NtripMountPointsConfig mountPointConfig) : base(NtripStartConfigKey)
        {
            _controller = controller;
            _ntripConfig = ntripConfig;
            _mountPointConfig = mountPointConfig;
            DisplayName = Resources.NTRIPConnection;

            var startBtn = new ButtonConfigurationParameter(this, Resources.StartNTRIP, ButtonConfigurationParameter.New(OnStartClicked, Resources.Start), true);

            Parameters.Add(startBtn);

            // Sets only the starting state; later updates come from the mount point group's
            // HasChangesChanged.
            IsEnabled = _mountPointConfig.IsValid;
            _mountPointConfig.HasChangesChanged += MountPointConfigOnHasChangesChanged;

            _controller.Disconnected += OnNtripControllerDisconnected;
            _controller.StateChanged += OnNtripStateChanged;
        }

        private void MountPointConfigOnHasChangesChanged(object sender, HasChangesArgs e)
        {
            IsEnabled = !e.HasChanges && _mountPointConfig.IsValid;
        }

        private void OnNtripStateChanged(object sender, EventArgs e)
        {
            InvalidateButton();
        }

        private void OnNtripControllerDisconnected(object sender, NtripStreamDisconnectedEventArgs ntripStreamDisconnectedEventArgs)
        {
            InvalidateButton();
        }

        private void InvalidateButton()
        {
            // The button counts as on while the controller is connecting or applying corrections;
            // every other state shows it as off with the Start label.
            StartButtonParameter.IsChecked = _controller.State == NtripState.CorrectionsApplied || _controller.State == NtripState.Connecting;
            StartButtonParameter.Label = StartButtonParameter.IsChecked ? Resources.StopNTRIP : Resources.StartNTRIP;
        }

        /// <summary>
        /// Relies on the start button being the first and only parameter added in the constructor.
        /// </summary>
        public ButtonConfigurationParameter StartButtonParameter => (ButtonConfigurationParameter)Parameters[0];

        private void OnNtripValidChanged(object sender, EventArgs e)
        {
            IsEnabled = _mountPointConfig.IsValid && _ntripConfig.IsValid;
        }

        private async Task OnStartClicked(IGnssReceiver obj)
        {
            try
            {
                // A single button does both jobs: it connects when the controller is not connected
                // and disconnects otherwise.
                if (!_controller.Connected)
                {
                    // Start
                    _controller.Logger.Info("User starting NTRIP");
                    StartButtonParameter.Label = Resources.Starting_;
                    // Basic authentication is chosen as soon as either the user name or the
                    // password is non-blank. None is used only when both are blank or whitespace.
                    NTripAuthenticationType authType = string.IsNullOrWhiteSpace(this._ntripConfig.UsernameParameter.Value) && string.IsNullOrWhiteSpace(this._ntripConfig.PasswordParameter.Value) ? NTripAuthenticationType.None : NTripAuthenticationType.Basic;
                    NetworkCredential credentials = new NetworkCredential(this._ntripConfig.UsernameParameter.Value, this._ntripConfig.PasswordParameter.Value);
                    try
                    {
                        await _controller.Connect(this._ntripConfig.HostAddress, this._ntripConfig.Port, this._mountPointConfig.SelectedMountPoint, authType, credentials, _ntripConfig.SendGgaParamater.IsChecked);
                    }
                    catch (Exception e)
                    {
                        // Set UI State back
                        StartButtonParameter.Label = Resources.StartNTRIP;
                        _controller.Logger.Error(e.Message, e);
                        throw;
                    }
                }
                else
                {
                    // Stop
                    _controller.Logger.Info("User disconnecting NTRIP");
                    _controller.Disconnect();
                }
            }
            finally
            {
                // Runs on success, on failure and after a disconnect, so the checked state and
                // label always end up matching the controller's actual state.
                InvalidateButton();
            }
        }

        public override void Refresh(IGnssReceiver receiver) { }
    }
}
