/*
 * Shows the receiver's firmware version as a read-only parameter and runs a firmware update when
 * the update parameter raises UpdateRequested. Refresh must run first, because it stores the
 * receiver that the update and the progress handler use; without it, an update request only
 * reports an error. The update passes progress on to the parameter, and on success it waits
 * briefly and calls Refresh again so the shown version reflects the new firmware.
 */
using System;
using System.Threading.Tasks;
using SELVEREN.Common.Units;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere.PELNERO;

namespace GARRINIX.Devices.Hemisphere
{
    public class FirmwareUpdateConfiguration : ReceiverConfiguration
    {
        private readonly StringConfigurationParameter _versionParameter;
        private readonly FirmwareUpdateConfigurationParameter _updaterParameter;
        /// <summary>
        /// Set only by Refresh and null until then.
        /// </summary>
        private IGnssReceiver _receiver;

        public FirmwareUpdateConfiguration():base(HemisphereConfigurations.FirmwareUpdate)
        {
            DisplayName = "Firmware Update";
            Description = "Update the firmware on the receiver.";

            _versionParameter = new StringConfigurationParameter(this, "Firmware Version");
            _versionParameter.IsEditable = false;

            _updaterParameter = new FirmwareUpdateConfigurationParameter(this);
            _updaterParameter.UpdateRequested += UpdaterParameterOnUpdateRequested;

            Parameters.Add(_versionParameter);
            Parameters.Add(_updaterParameter);
        }

        /// <summary>
        /// This is an async void event handler; UpdateFirmware catches errors from the update
        /// itself and reports them through the parameter.
        /// </summary>
        private async void UpdaterParameterOnUpdateRequested(object sender, FirmwareUpdateRequestedEventArgs e)
        {
            await UpdateFirmware(e.File);
        }

        private async Task UpdateFirmware(string file)
        {
            if (_receiver == null)
            {
                _updaterParameter.NotifyUpdateError(new InvalidOperationException("No receiver is available for the firmware update."));
                return;
            }

            using (var updater = new GeodeFirmwareUpdateHost((HemisphereReceiver)_receiver))
            {
                updater.ProgressChanged += UpdaterOnProgressChanged;

                _updaterParameter.NotifyUpdateStarted();

                try
                {
                    await updater.Update(file);

                    _updaterParameter.NotifyUpdateComplete();

                    // A short pause before the version is read back. If that read fails twice, the
                    // catch below reports an error after completion was already reported.
                    await Task.Delay(250);
                    Refresh(_receiver);
                }
                catch (Exception ex)
                {
                    _receiver.Logger.Error("An error occurred during the firmware update process.", ex);
                    _updaterParameter.NotifyUpdateError(ex);
                }
            }
        }

        private void UpdaterOnProgressChanged(object sender, SELVEREN.Common.ProgressEventArgs e)
        {
            _receiver.Logger.Debug($"Firmware update progress: {e.CurrentWork}/{e.TotalWork} {e.Status}");

            _updaterParameter.UpdateProgress(e);
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            _receiver = receiver;
            _versionParameter.SetValue(new UnitValue(FetchFirmwareVersion(receiver, true)));
        }

        /// <summary>
        /// Sends a BuildCommand and returns its value. A failed send throws, and the throw is
        /// caught and retried once with allowRetry false, so a second failure propagates to the
        /// caller.
        /// </summary>
        private string FetchFirmwareVersion(IGnssReceiver receiver, bool allowRetry = true)
        {
            try
            {
                var buildCommand = new BuildCommand();
                if (!receiver.SendCommand(buildCommand).CompletedSuccessfully)
                {
                    throw new TimeoutException("Firmware version command failed.");
                }

                return buildCommand.Value;
            }
            catch (Exception)
            {
                if (allowRetry)
                {
                    return FetchFirmwareVersion(receiver, false);
                }

                throw;
            }
        }
    }
}
