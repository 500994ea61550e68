/*
 * View model for the text input dialog. OnLoad stores the message, copies its initial text and
 * announces the labels that are read through from the message. Every text change re-checks whether
 * OK is allowed using the message's predicate; OK passes the text to the message's action and
 * hides the dialog, and Cancel only hides it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Mvvm.Core.ViewModel;

namespace Geode.Core.ViewModel
{
    public class InputTextDialogViewModel : ScreenViewModel<InputTextDialogMessage>
    {
        private string _text;

        public InputTextDialogViewModel()
        {
            // The cancel command can always execute.
            CancelCommand = new RelayCommand(Cancel, () => true, false);
        }

        public RelayCommand CancelCommand { get; }
  
        /// <summary>
        /// Description, Header and TextCaption read through Message, so OnLoad must raise their
        /// change notices itself.
        /// </summary>
        public string Description => Message.Description;

        public string Header => Message.Header;

        public InputTextDialogMessage Message { get; private set; }

        public string Text
        {
            get => _text;
            set
            {
                // Setting the same text again raises nothing and does not re-check OK.
                if (value == _text) return;

                _text = value;
                RaisePropertyChanged(nameof(Text));
                // OK availability depends on the text, so it is re-checked after each change.
                RaiseCanSelectOkChanged();
            }
        }

        public string TextCaption => Message.TextCaption;

        private void Cancel()
        {
            Message.Hide();
        }

        protected override bool CanSelectOk()
        {
            // The message's predicate decides, given the current text.
            return Message.CanSelectOk.Invoke(Text);
        }

        public override void OnLoad(InputTextDialogMessage message)
        {
            // Message is stored first because CanSelectOk and the read-through labels all use it.
            Message = message;

            Text = Message.InitialText;

            RaisePropertyChanged(nameof(Description));
            RaisePropertyChanged(nameof(Header));
            RaisePropertyChanged(nameof(TextCaption));
        }

        protected override void SelectOk()
        {
            // The action gets the text before the dialog hides.
            Message.SelectOkFunc(Text);
            Message.Hide();
        }
    }
}
