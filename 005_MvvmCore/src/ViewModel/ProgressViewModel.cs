/*
 * Binds a ProgressMessage to a progress dialog view. OnLoad detaches from any previous message,
 * subscribes to the new one's status, progress and cancel-availability events, and re-raises every
 * bound property. Its own CancelCommand wraps the message's command and is enabled only while the
 * message allows cancellation and that command can execute. Back navigation is routed through this
 * same cancel path.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace Mvvm.Core.ViewModel {
    public class ProgressViewModel : ScreenViewModel<ProgressMessage> {
        private readonly ILog _logger;
        private RelayCommand _cancelCommand;
        private ProgressMessage _message;

        public ProgressViewModel(ILog logger) {
            _logger = logger;
        }

        public string Status => Message?.Status;
        /// <summary>
        /// -1 is returned when no message is loaded.
        /// </summary>
        public int Progress => Message?.Progress ?? -1;

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel,
                                                               CanCancel));

        public ProgressMessage Message {
            get { return _message; }
            private set { Set(ref _message, value); }
        }
        public override bool CanNavigateBack() {
            return true;
        }

        public override void OnNavigateBack(BackNavigationArgs args) {
            base.OnNavigateBack(args);
            if (Message == null) {
                return;
            }

            // When there is no cancel command or the message's command is disabled, the back
            // navigation is marked handled; otherwise it is left unhandled. In either case a
            // present cancel command is then routed through this view model's CancelCommand.
            if (!Message.AllowsCancellation || !Message.CancelCommand.CanExecute(null)) {
                args.Handled = true;
            }

            if (Message.CancelCommand != null) {
                CancelCommand.Execute(null);
            }
        }

        public override void OnLoad(ProgressMessage message) {
            // Detaches the handlers from the previous message first, so that reloading with
            // another message stops the old one's events from firing into this view model.
            Cleanup();
            Message = message;
            Message.StatusChanged += WhenStatusChanged;
            Message.ProgressChanged += WhenProgressChanged;
            if (Message.CancelCommand != null) {
                Message.CancelCommand.CanExecuteChanged += WhenCancellationExecutionChanges;
            }

            // Every derived property is re-raised because all of them read from the newly set
            // Message.
            RaisePropertyChanged(nameof(Status));
            RaisePropertyChanged(nameof(Progress));
            RaisePropertyChanged(nameof(CancelCommand));
            RaisePropertyChanged(nameof(HasStatus));
            RaisePropertyChanged(nameof(HasCancelCommand));
            RaisePropertyChanged(nameof(Indeterminant));
        }

        public bool HasCancelCommand => Message?.CancelCommand != null;
        /// <summary>
        /// Unlike ProgressMessage.HasStatus, an empty or whitespace status counts as present here.
        /// </summary>
        public bool HasStatus => Status != null;
        public bool Indeterminant => Message?.Indeterminant ?? true;

        /// <summary>
        /// Forwards the message command's CanExecuteChanged to the wrapping command so the view
        /// re-queries CanCancel.
        /// </summary>
        private void WhenCancellationExecutionChanges(object sender, EventArgs e) {
            // ReSharper disable once PossibleNullReferenceException
            _cancelCommand.RaiseCanExecuteChanged();
        }

        public override void Cleanup() {
            base.Cleanup();
            if (Message != null) {
                Message.StatusChanged -= WhenStatusChanged;
                Message.ProgressChanged -= WhenProgressChanged;
                if (Message.CancelCommand != null) {
                    Message.CancelCommand.CanExecuteChanged -= WhenCancellationExecutionChanges;
                }
            }
        }

        private void WhenProgressChanged(object sender, ProgressChangedEventArgs e) {
            RaisePropertyChanged(nameof(Progress));
            RaisePropertyChanged(nameof(HasStatus));
            RaisePropertyChanged(nameof(Indeterminant));
        }

        private void WhenStatusChanged(object sender, EventArgs e) {
            RaisePropertyChanged(nameof(Status));
            RaisePropertyChanged(nameof(HasStatus));
        }

        private bool CanCancel() {
            return Message != null && Message.AllowsCancellation && Message.CancelCommand.CanExecute(null);
        }

        private void Cancel() {
            _logger.InfoFormatted("Cancelling progress {0}", Message.Status);
            // Hides with isCancel true, which sets Cancelled before the message's own cancel
            // command runs.
            Message.Hide(true);
            // ReSharper disable once PossibleNullReferenceException
            Message.CancelCommand?.Execute(null);
        }
    }
}
