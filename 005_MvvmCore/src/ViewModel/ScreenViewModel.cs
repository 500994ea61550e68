/*
 * Base for screen view models loaded from a ScreenChangeMessage. It supplies next and OK commands
 * that are created on first access and stay disabled until a subclass overrides the matching Can
 * method. Subclasses call the Raise methods when that availability changes; before a command has
 * been created, those calls do nothing.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Mvvm.Core.ViewModel {
    public abstract class ScreenViewModel<T> : ViewModelBase, IScreenViewModel<T> where T : ScreenChangeMessage {
        public abstract void OnLoad(T message);

        public virtual void OnNavigateBack(BackNavigationArgs args) {}

        private RelayCommand _navigateNextCommand;
        private RelayCommand _selectOkCommand;

        public ICommand NavigateNextCommand =>
            _navigateNextCommand ?? (_navigateNextCommand = new RelayCommand(NavigateNext, CanNavigateNext));

        public ICommand SelectOkCommand =>
            _selectOkCommand ?? (_selectOkCommand = new RelayCommand(SelectOk, CanSelectOk));

        protected void InvalidateBackNavigation() {
            MessengerInstance.Send(BackNavigationArgs.Invalidate);
        }

        /// <summary>
        /// Back navigation is refused by default; ProgressViewModel overrides this to allow it.
        /// </summary>
        public virtual bool CanNavigateBack() {
            return false;
        }

        protected virtual bool CanNavigateNext() {
            return false;
        }

        protected virtual void NavigateNext() { }

        protected virtual bool CanSelectOk() {
            return false;
        }

        protected virtual void SelectOk() { }

        protected void RaiseCanSelectOkChanged() {
            _selectOkCommand?.RaiseCanExecuteChanged();
        }

        protected void RaiseCanNavigateNextChanged() {
            _navigateNextCommand?.RaiseCanExecuteChanged();
        }
    }
}
