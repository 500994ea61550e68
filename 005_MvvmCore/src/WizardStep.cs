/*
 * Base for one wizard step's view model. It exposes next, OK and back commands, each created on
 * first access and disabled until a subclass overrides the matching Can method. It also exposes a
 * view built once by the subclass's CreateView. WizardViewModel drives these commands through its
 * own.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Mvvm.Core {
    public abstract class WizardStep : ViewModelBase {
        private ICommand _backCommand;
        private ICommand _nextCommand;
        private ICommand _okCommand;

        public ICommand NextCommand => _nextCommand ?? (_nextCommand = new RelayCommand(
                                           GoNext, CanGoNext));

        public ICommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(SelectOk, CanSelectOk));

        public ICommand BackCommand => _backCommand ?? (_backCommand = new RelayCommand(GoBack, CanGoBack));

        private IView _view;

        public IView View => _view ?? (_view = InternalCreateView());

        private IView InternalCreateView() {
            var output = CreateView();
            // The step becomes the view's DataContext only when the view has none yet, so a
            // context set by CreateView is kept. A null view is returned as it is, and because
            // null is what gets cached, View calls CreateView again on the next access.
            if (output != null && output.DataContext == null) {
                output.DataContext = this;
            }
            return output;
        }

        protected abstract IView CreateView();

        #region Completion

        protected virtual bool CanSelectOk() {
            return false;
        }

        protected virtual void SelectOk() {}

        #endregion

        #region Backwards

        protected virtual bool CanGoBack() {
            return false;
        }

        protected virtual void GoBack() {}

        #endregion

        #region Forwards

        protected virtual bool CanGoNext() {
            return false;
        }

        protected virtual void GoNext() {}

        #endregion
    }
}
