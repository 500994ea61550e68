using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using SELVEREN.Common;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Devices.Hemisphere.PELNERO;

namespace GARRINIX.Devices.Geode.BluetoothFirmware
{
    /// <summary>
    /// Compares the firmware of the Geode's Bluetooth module with the newest release listed for the
    /// Geode's hardware, and installs a release with GeodeFirmwareUpdateHost (bootloader and YMODEM
    /// over the receiver's serial link).
    /// </summary>
    public class GeodeBluetoothFirmwareManager
    {
        private readonly IGeodeHardwareInfoRetriever _hardwareInfoRetriever;
        private readonly ILogger _logger;
        private readonly HemisphereReceiver _receiver;
        private string _installedVersion;

        public GeodeBluetoothFirmwareManager(HemisphereReceiver receiver, ILogger logger,
            IGeodeHardwareInfoRetriever hardwareInfoRetriever)
        {
            _receiver = receiver;
            _logger = logger;
            _hardwareInfoRetriever = hardwareInfoRetriever;
        }

        /// <summary>
        /// Raised when the first block of the firmware image has been sent.
        /// </summary>
        public event EventHandler FirmwareTransferStarted;

        /// <summary>
        /// Raised when the last block has been sent; the host then takes the module out of its
        /// bootloader.
        /// </summary>
        public event EventHandler FirmwareTransferComplete;

        /// <summary>
        /// Raised for each block sent, with the bytes sent so far and the image length.
        /// </summary>
        public event EventHandler<ProgressEventArgs> FirmwareTransferProgressChanged;

        /// <summary>
        /// The newest firmware listed for this Geode, or null; set by LoadAsync.
        /// </summary>
        public GeodeBluetoothFirmware LatestFirmware { get; private set; }

        /// <summary>
        /// Reads the installed version from the module (BUILD through the receiver's relay) and the
        /// newest release from the hardware information of the receiver's serial number. A failed
        /// version query or lookup throws.
        /// </summary>
        public async Task LoadAsync()
        {
            // Both receiver queries block until their replies arrive, so they run off the caller's
            // thread.
            _installedVersion = await Task.Run(ReadInstalledVersion);
            var esn = await Task.Run(() => _receiver.ReceiverInfo?.SerialNumber);

            var hardwareInfo = await _hardwareInfoRetriever.GetGeodeHardwareInfo(esn);
            LatestFirmware = hardwareInfo?.BluetoothFirmware;
            _logger.Info($"Bluetooth firmware installed: {_installedVersion}, latest: {LatestFirmware?.Version}");
        }

        /// <summary>
        /// Tells whether LatestFirmware is newer than the installed firmware.
        /// </summary>
        /// <param name="reload">True to run LoadAsync first; false uses what the last LoadAsync read.</param>
        public async Task<bool> CheckForUpdatesAsync(bool reload)
        {
            if (reload)
                await LoadAsync();

            if (LatestFirmware == null)
                return false;

            // Dotted numeric versions compare by number, so 1.10 is newer than 1.9. Versions in any
            // other form count as newer whenever they differ.
            if (Version.TryParse(LatestFirmware.Version, out var latest) && Version.TryParse(_installedVersion, out var installed))
                return latest > installed;

            return !string.Equals(LatestFirmware.Version, _installedVersion, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Downloads the firmware image and sends it to the Bluetooth module. The download comes
        /// first, so a network failure throws HttpRequestException before the receiver is touched.
        /// </summary>
        public async Task UpdateFirmwareAsync(GeodeBluetoothFirmware firmware)
        {
            byte[] image;
            using (var client = new HttpClient())
            {
                image = await client.GetByteArrayAsync(firmware.Url);
            }

            var transferStarted = false;
            var transferComplete = false;

            void OnProgressChanged(object sender, ProgressEventArgs e)
            {
                // Only the YMODEM blocks report a total. The bootloader and clean-up steps report 0
                // of 0, or repeat the last count.
                if (e.TotalWork == 0 || transferComplete)
                    return;

                if (!transferStarted)
                {
                    transferStarted = true;
                    FirmwareTransferStarted?.Invoke(this, EventArgs.Empty);
                }

                FirmwareTransferProgressChanged?.Invoke(this, e);

                if (e.CurrentWork >= e.TotalWork)
                {
                    transferComplete = true;
                    FirmwareTransferComplete?.Invoke(this, EventArgs.Empty);
                }
            }

            using (var host = new GeodeFirmwareUpdateHost(_receiver))
            using (var stream = new MemoryStream(image))
            {
                host.ProgressChanged += OnProgressChanged;
                try
                {
                    // The host puts only the file name part into the YMODEM header block.
                    await host.Update(stream, new Uri(firmware.Url).AbsolutePath);
                }
                finally
                {
                    host.ProgressChanged -= OnProgressChanged;
                }
            }
        }

        /// <summary>
        /// Sends BUILD to the module and waits for the reply.
        /// </summary>
        private string ReadInstalledVersion()
        {
            var command = new BuildCommand();
            if (!_receiver.SendCommand(command, true).CompletedSuccessfully)
                throw new TimeoutException("Bluetooth firmware version command failed.");

            return command.Value;
        }
    }
}
