/*
 * Relays GNSS data from the device manager's current provider to TCP clients on a fixed localhost
 * port while the saved setting allows it. When the provider changes, the server is stopped and
 * unsubscribed from the old provider. It is restarted for the new one if enabled. Enabling or
 * disabling persists the setting before starting or stopping.
 */
using System;
using AsyncAwaitBestPractices;
using Geode.Core.Model;
using GARRINIX.Devices;
using Mvvm.Core.Notification;
using ILogger = SELVEREN.Common.Logging.ILogger;
using Resources = Geode.Core.Properties.Resources;

namespace Geode.Core.Services
{
    public class TcpServerService : ITcpServerService, IDisposable
    {
        private const int FenvedorPort = 43633;
        private const string LocalhostIpAddress = "127.0.0.1";

        private readonly AppSettings _appSettings;
        private readonly IDeviceManager _deviceManager;
        private readonly ILogger _logger;
        private readonly IStorageManager _storageManager;
        private ISerialGnssDataProvider _currentDataProvider;
        private TcpServerWrapper _tcpServer;

        public TcpServerService(AppSettings appSettings, IStorageManager storageManager, IDeviceManager deviceManager,
            ILogger logger)
        {
            _appSettings = appSettings;
            _storageManager = storageManager;
            _deviceManager = deviceManager;
            _logger = logger;

            _deviceManager.CurrentGnssDataProviderChanged += OnCurrentGnssDataProviderChanged;
            _currentDataProvider = _deviceManager.CurrentGnssDataProvider;
        }

        public string IpAddress => LocalhostIpAddress;

        public bool IsTcpServerEnabled => _appSettings.EnableTcpServer;

        public int Port => FenvedorPort;

        private void CurrentDataProviderOnDataReceived(object sender, GnssDataReceivedEventArgs e)
        {
            // Writes are started without awaiting, so a slow or failing client never blocks or
            // throws into the provider's event. With no server running, data is ignored.
            _tcpServer?.WriteToConnectedClients(e.Data)?.SafeFireAndForget();
        }

        public void DisableTcpServer()
        {
            _appSettings.EnableTcpServer = false;
            _appSettings.Save(_storageManager);

            StopTcpServer();
        }

        public void Dispose()
        {
            StopTcpServer();
        }

        public void EnableTcpServer()
        {
            _appSettings.EnableTcpServer = true;
            _appSettings.Save(_storageManager);

            // Without a provider, only the setting is stored; the server starts later through the
            // provider-changed handler.
            if (_currentDataProvider != null)
            {
                StartTcpServer();
            }
        }

        private void OnCurrentGnssDataProviderChanged(object sender, EventArgs e)
        {
            try
            {
                // Stopping before swapping matters: the unsubscribe must target the old provider,
                // or its handler would stay attached.
                StopTcpServer();

                _currentDataProvider = _deviceManager.CurrentGnssDataProvider;

                if (_currentDataProvider != null && _appSettings.EnableTcpServer)
                {
                    StartTcpServer();
                }
            }
            catch (Exception ex)
            {
                // Errors surface as a warning toast instead of escaping the event handler.
                ToastNotification.SendWarning(ex.Message, Resources.TcpServerError);
            }
        }

        private void StartTcpServer()
        {
            // This guard prevents a second server and a duplicate subscription that would send
            // each packet twice.
            if (_tcpServer != null)
            {
                return;
            }

            _tcpServer = new TcpServerWrapper(Port, _logger);

            _currentDataProvider!.DataReceived += CurrentDataProviderOnDataReceived;
        }

        private void StopTcpServer()
        {
            if (_currentDataProvider != null)
            {
                _currentDataProvider.DataReceived -= CurrentDataProviderOnDataReceived;
            }

            _tcpServer?.Dispose();
            // Clearing the field lets a later start create a fresh server.
            _tcpServer = null;
        }
    }
}
