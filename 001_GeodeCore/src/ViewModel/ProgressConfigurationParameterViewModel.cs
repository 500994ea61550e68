/*
 * Shows a progress message for a long-running configuration parameter by listening to its
 * progress, status, completion and error events. Handlers are attached only by Refresh, which
 * detaches them first so repeated refreshes never stack duplicate subscriptions. Cleanup sets a
 * flag that makes any later Refresh do nothing. The parameter holds no editable value, so it
 * reports no changes, is always valid, and its commit and undo do nothing.
 */
using System;
using SELVEREN.Common;
using GARRINIX.Devices.Configurations;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;

namespace Geode.Core.ViewModel
{
    public class ProgressConfigurationParameterViewModel : ConfigurationParameterViewModel
    {
        private readonly global::System.IApplication _application;
        private bool _cleanedUp;
        private ProgressMessage _progressMessage;

        public ProgressConfigurationParameterViewModel(ProgressConfigurationParameter parameter,
            ReceiverConfigurationViewModel parent, global::System.IApplication application) :
            base(parameter, parent)
        {
            _application = application;
            ProgressParameter = parameter;
        }

        /// <summary>
        /// Always false, so on its own this parameter never makes the parent configuration's
        /// HasChanges true or triggers a save.
        /// </summary>
        public override bool HasChanges
        {
            get
            {
                return false;
            }
        }

        public override bool IsValid
        {
            get { return true; }
        }

        public ProgressConfigurationParameter ProgressParameter { get; }

        public override void Cleanup()
        {
            // The flag is set before unsubscribing so a Refresh arriving afterwards cannot
            // reattach the handlers.
            _cleanedUp = true;
            Unsubscribe();
            base.Cleanup();
        }

        public override void CommitChanges()
        {
            // no-op
        }

        private void OnProgressChanged(object sender, ProgressEventArgs e)
        {
            if (_progressMessage != null)
            {
                _application.InvokeOnUI(() =>
                {
                    // Multiplies before dividing, in 64-bit arithmetic, so integer division keeps
                    // precision: 30 of 120 gives 3000 / 120 = 25. A zero total divides by 1
                    // instead of throwing DivideByZeroException.
                    _progressMessage.Progress = (int) (e.CurrentWork * 100L /
                                               (e.TotalWork != 0 ? e.TotalWork : 1L));
                });
            }
        }

        private void OnProgressComplete(object sender, EventArgs e)
        {
            _progressMessage?.Hide();

            UserNotification.SendSuccess(ProgressParameter.Status, string.Empty);
        }

        private void OnProgressError(object sender, ExceptionEventArgs e)
        {
            _progressMessage?.Hide();

            UserNotification.SendError(e.Exception.Message, ProgressParameter.Status);
        }

        private void OnProgressStarted(object sender, EventArgs e)
        {
            // Any message still open from an earlier run is hidden before the reference is
            // replaced by the new one.
            _progressMessage?.Hide();
            _progressMessage = ProgressMessage.Show(ProgressParameter.Status, false);
        }

        private void OnStatusChanged(object sender, EventArgs e)
        {
            if (_progressMessage != null)
            {
                // The status text is read inside the UI callback, so it picks up the parameter's
                // value at the time the callback runs.
                _application.InvokeOnUI(() => { _progressMessage.Status = ProgressParameter.Status; });
            }
        }

        public override void Refresh()
        {
            if (_cleanedUp)
            {
                return;
            }
            // Unsubscribing first keeps this idempotent: after any number of Refresh calls each
            // event has exactly one handler.
            Unsubscribe();
            Subscribe();
        }

        private void Subscribe()
        {
            ProgressParameter.ProgressChanged += OnProgressChanged;
            ProgressParameter.ProgressComplete += OnProgressComplete;
            ProgressParameter.ProgressError += OnProgressError;
            ProgressParameter.ProgressStarted += OnProgressStarted;
            ProgressParameter.StatusChanged += OnStatusChanged;
        }

        public override void Undo()
        {
            // no-op
        }

        private void Unsubscribe()
        {
            ProgressParameter.ProgressChanged -= OnProgressChanged;
            ProgressParameter.ProgressComplete -= OnProgressComplete;
            ProgressParameter.ProgressError -= OnProgressError;
            ProgressParameter.ProgressStarted -= OnProgressStarted;
            ProgressParameter.StatusChanged -= OnStatusChanged;
        }
    }
}
