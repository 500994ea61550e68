/*
 * View model for the file picker dialog. OnLoad stores the message and its filter; the pick and
 * cancel commands report back through that message and then hide it. Before OnLoad both commands
 * do nothing, because every message call is null-conditional.
 */
using Geode.Core.Model;

using GalaSoft.MvvmLight.Command;

using Mvvm.Core;
using Mvvm.Core.ViewModel;

namespace Geode.Core.ViewModel
{
    public class FilePickerViewModel : ScreenViewModel<FilePickerMessage>
    {
        #region Constructors

        public FilePickerViewModel()
        {
            CancelCommand = new RelayCommand(Cancel);
            PickFileCommand = new RelayCommand<string>(PickFile);
            // The dialog request flag starts true, so the file dialog is asked for as soon as the
            // view binds.
            ShowDialogRequested = true;
        }

        #endregion

        #region Fields

        private string _filter;

        private FilePickerMessage _message;

        private bool _shownDialogRequested;

        #endregion

        #region Public Properties

        public RelayCommand CancelCommand { get; }

        public string Filter
        {
            get => _filter;
            set => Set(ref _filter, value);
        }

        public RelayCommand<string> PickFileCommand { get; }

        public bool ShowDialogRequested
        {
            get => _shownDialogRequested;
            set => Set(ref _shownDialogRequested, value);
        }


        #endregion

        #region Public Methods and Operators

        public void Cancel()
        {
            // Cancelled is raised before hiding, so handlers run while the message is still shown.
            _message?.RaiseCancel();
            _message?.Hide();
        }

        public override void OnLoad(FilePickerMessage message)
        {
            Filter = message.Filter;
            _message = message;
        }

        public void PickFile(string filePath)
        {
            // The path goes to the message's callback and FilePicked event before the dialog is
            // hidden.
            _message?.RaiseFilePicked(filePath);
            _message?.Hide();
        }

        #endregion
    }
}
