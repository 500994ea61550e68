/*
 * Describes a modal progress dialog request for ProgressViewModel and carries its live state:
 * status text, a progress value, an optional cancel command and whether it was cancelled. Setting
 * Status or Progress raises StatusChanged or ProgressChanged, which the view model listens to once
 * OnShow has passed this message to its OnLoad. Each show also replaces the accompanying working
 * notification, and hiding the screen hides that notification again.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;

namespace Mvvm.Core.ViewModel {
    public class ProgressMessage : ScreenChangeMessage<ProgressViewModel> {
        private int _progress;
        private string _status;
        private Notification.WorkingMessage _workingMessage;

        public ProgressMessage(string status = null, bool indeterminant = true,
                               Notification.NotificationPriority priority =
                                   Notification.NotificationPriority.High)
        :base(ViewContext.CleanOnMain) {
            Indeterminant = indeterminant;
            Priority = priority;
            Status = status;
            Type = ScreenRequestType.Dialog;
            IsBackPrevented = true;
            Animation = AnimationType.None;
        }

        public bool Indeterminant { get; set; }

        public bool AllowsCancellation => CancelCommand != null;
        public bool HasStatus => !string.IsNullOrWhiteSpace(Status);

        public string Status {
            get { return _status; }
            set {
                _status = value;
                RaiseStatusChanged();
            }
        }

        public int Progress {
            get { return _progress; }
            set {
                _progress = value;
                // The event carries the new value as its percentage and no user state, and it
                // fires even when the value is unchanged.
                OnProgressChanged(new ProgressChangedEventArgs(_progress, null));
            }
        }

        public ICommand CancelCommand { get; set; }
        public string CancelText { get; set; }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler StatusChanged;

        protected virtual void OnProgressChanged(ProgressChangedEventArgs e) {
            ProgressChanged?.Invoke(this, e);
        }

        protected virtual void RaiseStatusChanged() {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public static ProgressMessage Show(string status = null, bool indeterminant = true) {
            var output = new ProgressMessage(status, indeterminant);
            ((ScreenChangeMessage) output).Show();
            return output;
        }

        protected internal override void OnShow(IViewNavigation viewHost, ViewModelBase viewModel, bool isReshow) {
            base.OnShow(viewHost, viewModel, isReshow);
            ViewModel.OnLoad(this);
            // A reshow hides the previous working notification before sending a new one, so this
            // message holds at most one at a time.
            if (_workingMessage != null) {
                _workingMessage.Hide();
            }
            _workingMessage = Notification.WorkingMessage.Send(this);
        }

        public bool Cancelled { get; set; }

        public void Hide(bool isCancel) {
            // Hide(true) is how a cancellation is recorded, as ProgressViewModel.Cancel does
            // before running the cancel command.
            Cancelled = isCancel;
            Hide();
        }

        protected internal override void OnHidden(IViewNavigation viewHost) {
            base.OnHidden(viewHost);
            // ReSharper disable once ConstantConditionalAccessQualifier
            _workingMessage?.Hide();
        }
    }
}
