/*
 * Base for one editable setting: subclasses report pending edits and save or undo them, and
 * UndoCommand, created on first read, runs Undo.
 */
using Mvvm.Core.ViewModel;
using GalaSoft.MvvmLight.Command;
using GARRINIX.Devices.Configurations;
using Mvvm.Core;

namespace Geode.Core.ViewModel
{
    public abstract class SettingViewModel : UIDispatcherViewModelBase
    {
        #region Fields

        private RelayCommand _undoCommand;

        #endregion

        #region Properties
        public abstract bool HasChanges { get; }

        public System.Windows.Input.ICommand UndoCommand => _undoCommand ?? (_undoCommand = new RelayCommand(Undo));
        #endregion

        #region Method(s)
        public abstract void Save();

        /// <summary>
        /// Does nothing until UndoCommand has been read and created.
        /// </summary>
        protected void RaiseUndoCanExecuteChanged()
        {
            _undoCommand?.RaiseCanExecuteChanged();
        }

        public abstract void Undo();
        #endregion

    }
}
