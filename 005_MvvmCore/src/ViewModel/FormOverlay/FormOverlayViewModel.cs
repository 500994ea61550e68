/*
 * Backs the form overlay dialog. OnLoad takes the shown message, OK is enabled only while every
 * required item validates, and OK or Cancel writes its result into the message before hiding it.
 * The view model listens to each top-level item's PropertyChanged so the commands are requeried
 * when an item's validity may have changed. Cleanup removes those handlers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Mvvm.Core.ViewModel.FormOverlay {
    public class FormOverlayViewModel : ScreenViewModel<FormOverlayMessage> {
        private readonly ICommandManager _commandManager;
        private FormOverlayMessage _msg;
        private FormOverlayData _data;
        private RelayCommand _cancelCommand;
        private RelayCommand _okCommand;

        public FormOverlayViewModel(ICommandManager commandManager) {
            _commandManager = commandManager;
        }

        public FormOverlayData Data {
            get { return _data; }
            set {
                _data = value;
                RaisePropertyChanged(() => Data);
            }
        }

        public System.Windows.Input.ICommand CancelCommand { get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, CanCancel)); } }

        public System.Windows.Input.ICommand OkCommand { get { return _okCommand ?? (_okCommand = new RelayCommand(ClickOk, CanClickOk)); } }

        private bool CanClickOk() {
            if (Data != null) {
                // Items that are not required are skipped even when invalid; with no required
                // items at all, All returns true.
                return Data.FormItems.Where(item => item.IsRequired).All(item => item.IsValidValue);
            }
            return true;
        }

        private void ClickOk() {
            _msg.Result = MessageResult.OK;
            _msg.Hide();
        }

        private bool CanCancel() {
            if(Data != null && !Data.AllowCancel)
                return false;
            return true;
        }

        private void Cancel() {
            _msg.Result = MessageResult.Cancel;
            _msg.Hide();
        }

        /// <summary>
        /// Must run before either command executes, since both write through _msg; the message's
        /// Data must not be null or the loop throws.
        /// </summary>
        public override void OnLoad(FormOverlayMessage msg) {
            _msg = msg;
            Data = _msg.Data;
            foreach (var item in Data.FormItems) {
                item.PropertyChanged += WhenPropertyChanges;
            }
        }

        public override void Cleanup() {

            base.Cleanup();
            if(Data != null)
                foreach (var item in Data.FormItems) {
                    item.PropertyChanged -= WhenPropertyChanges;
                }
        }

        private void WhenPropertyChanges(object sender, PropertyChangedEventArgs e) {
            if (sender is FormItem && e.PropertyName.Equals("IsValidValue")) {
                _commandManager.InvalidateRequerySuggested();
                // Raises both the global requery and the OK command's own event, so either kind of
                // binding updates.
                _okCommand?.RaiseCanExecuteChanged();
            }
        }
    }
}
