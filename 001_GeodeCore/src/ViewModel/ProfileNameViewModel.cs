/*
 * Drives the profile-name prompt. OnLoad keeps the opening message, OK is enabled only while the
 * name has non-whitespace text, and OK passes the name to the message's callback on a background
 * task before hiding the prompt.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Mvvm.Core;
using Mvvm.Core.ViewModel;
using Geode.Core.Properties;
using GalaSoft.MvvmLight.Command;

namespace Geode.Core.ViewModel
{
    public class ProfileNameViewModel : ScreenViewModel<ProfileNameMessage>, ITitledScreenViewModel
    {
        private RelayCommand _cancelCommand;
        private bool _isWorking;
        private ProfileNameMessage _message;

        private string _profileName;

        #region Properties

        public ICommand CancelCommand
            =>
                _cancelCommand
                ?? (_cancelCommand = new RelayCommand(Cancel));

        public bool IsWorking
        {
            get { return _isWorking; }
            set { Set(ref _isWorking, value); }
        }

        public string ProfileName
        {
            // Returns and stores an empty string in place of null, so validation and the callback
            // never receive null.
            get { return _profileName ?? (_profileName = string.Empty); }
            set
            {
                if (Set(ref _profileName, value))
                {
                    // Re-evaluates OK on each actual change, so typing enables or disables it.
                    RaiseCanSelectOkChanged();
                }
            }
        }

        public string PromptTitle => Resources.ProfileName;

        public string Title => Resources.Profiles;

        #endregion

        private void Cancel() { HideMessage(); }

        protected override bool CanSelectOk() { return ValidateProfileName(); }

        /// <summary>
        /// Dropping _message after Hide makes a later cancel or callback a no-op.
        /// </summary>
        private void HideMessage()
        {
            _message?.Hide();

            _message = null;
        }

        public override void OnLoad(ProfileNameMessage message)
        {
            _message = message;
            IsWorking = false;
        }

        protected override void SelectOk()
        {
            base.SelectOk();

            // The finally block hides the prompt and clears IsWorking even if the callback throws.
            Task.Run(() =>
            {
                IsWorking = true;

                try
                {
                    _message?.OnSelectOk(ProfileName);
                }
                finally
                {
                    HideMessage();

                    IsWorking = false;
                }
            });
        }

        private bool ValidateProfileName() { return !string.IsNullOrWhiteSpace(ProfileName); }
    }
}
