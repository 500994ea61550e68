/*
 * Exposes the TCP server service's address, port and enabled state to the view, and toggles the
 * server on or off. The three properties read the service on each access, and OnLoad only
 * announces IsTcpServerEnabled again.
 */
using Mvvm.Core;
using Geode.Core.Services;
using System;
using GalaSoft.MvvmLight;
using System.Diagnostics.CodeAnalysis;
using GalaSoft.MvvmLight.Command;
using Mvvm.Core.ViewModel;
using Geode.Core.Properties;
using System.Threading.Tasks;
using Mvvm.Core.Notification;

namespace Geode.Core.ViewModel
{
    public class ConfigureTcpServerViewModel : ScreenViewModel<ConfigureTcpServerMessage>
    {
        private readonly ITcpServerService _tcpServerService;

        public ConfigureTcpServerViewModel(ITcpServerService tcpServerService)
        {
            _tcpServerService = tcpServerService;
            // The command runs the toggle on the thread pool. The returned task is not observed.
            ToggleTcpServerCommand = new RelayCommand(() => Task.Run(ToggleTcpServer));
        }

        public string IpAddress => _tcpServerService.IpAddress;

        public int Port => _tcpServerService.Port;

        public bool IsTcpServerEnabled => _tcpServerService.IsTcpServerEnabled;

        public RelayCommand ToggleTcpServerCommand { get; }

        public override void OnLoad(ConfigureTcpServerMessage message)
        {
            RaisePropertyChanged(nameof(IsTcpServerEnabled));
        }

        private void ToggleTcpServer()
        {
            try
            {
                // Branches on the current state: when enabled, the server is disabled; otherwise
                // it is enabled and the toast shows "IpAddress:Port" as read after enabling.
                if (IsTcpServerEnabled)
                {
                    _tcpServerService.DisableTcpServer();
                    ToastNotification.SendSuccess(Properties.Resources.DisabledTcpServer,
                       Properties.Resources.TcpServer);
                }
                else
                {
                    _tcpServerService.EnableTcpServer();
                    ToastNotification.SendSuccess(string.Format(Properties.Resources.EnabledTcpServerAtPlaceholder, $"{IpAddress}:{Port}"),
                        Properties.Resources.TcpServer);
                }
            }
            catch (Exception ex)
            {
                // A failure becomes an error toast. The enabled state is announced either way, so
                // the view shows whatever state the service is left in.
                ToastNotification.SendError(ex.Message, Properties.Resources.TcpServerError);
            }
            RaisePropertyChanged(nameof(IsTcpServerEnabled));
        }
    }
}
