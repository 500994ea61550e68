/*
 * Hosts a wizard on a screen. It keeps the loaded message and a current step, and its back, next
 * and OK commands are enabled and executed through the current step's commands; nothing is enabled
 * while there is no step. OK also hides the message, as Close does. Every step ever made current
 * is remembered so that Cleanup can clean them all up.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Mvvm.Core.ViewModel;

namespace Mvvm.Core {
    public abstract class WizardViewModel<T, TStep> : ScreenViewModel<T> where T:ScreenChangeMessage where TStep:WizardStep {
        private ICommand _backCommand;
        private ICommand _nextCommand;
        private ICommand _okCommand;
        private ICommand _closeCommand;
        private TStep _currentStep;
        private IView _currentStepContent;
        private readonly List<TStep> _steps = new List<TStep>();

        /// <summary>
        /// Set by OnLoad; CloseCommand and SelectOk need it to hide the screen.
        /// </summary>
        public T Message { get; private set; }
        
        public ICommand NextCommand => _nextCommand ?? (_nextCommand = new RelayCommand(
                                           GoNext, CanGoNext));

        public ICommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(SelectOk, CanSelectOk));

        public ICommand BackCommand => _backCommand ?? (_backCommand = new RelayCommand(GoBack, CanGoBack));

        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new RelayCommand(() => {
                                            Message.Hide();
                                        }));

        #region Backwards

        private bool CanGoBack() {
            return CurrentStep?.BackCommand.CanExecute(null)??false;
        }

        private void GoBack() {
            CurrentStep.BackCommand.Execute(null);
        }
        
        protected override bool CanSelectOk() {
            return CurrentStep?.OkCommand.CanExecute(null) ?? false;
        }

        protected override void SelectOk() {
            CurrentStep.OkCommand.Execute(null);
            // The step's OK action runs before the wizard screen is hidden.
            Message.Hide();
        }

        #endregion

        #region Forwards

        private bool CanGoNext() {
           return CurrentStep?.NextCommand.CanExecute(null) ?? false;
        }

        private void GoNext() {
            CurrentStep.NextCommand.Execute(null);
        }

        #endregion

        public TStep CurrentStep {
            get { return _currentStep; }
            set {
                // Set returns false for an unchanged value, so reassigning the same step neither
                // re-records it nor re-reads its view.
                if(!Set(ref _currentStep, value)) {
                    return;
                }

                // Each step is recorded once, so Cleanup reaches every visited step even after the
                // wizard has moved on; setting the step to null leaves the list unchanged.
                if(value != null && !_steps.Contains(value)) {
                    _steps.Add(value);    
                }
                
                // Reading View creates the step's view on first access and makes the step its
                // DataContext when the view has none.
                CurrentStepContent = _currentStep?.View;
            }
        }

        public virtual bool CanClose() {
            return true;
        }

        public override void Cleanup() {
            foreach (var step in _steps) {
                step.Cleanup();
            }

            _steps.Clear();
        }

        public IView CurrentStepContent {
            get { return _currentStepContent; }
            set { Set(ref _currentStepContent, value); }
        }

        public override void OnLoad(T message) {
            Message = message;
        }
    }
}
