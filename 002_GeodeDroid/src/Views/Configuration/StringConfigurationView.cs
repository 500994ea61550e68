/*
 * Binds a text-entry field to a StringParameterViewModel in both directions. The constructor
 * creates the inner EditText and chooses its keyboard type from the parameter's input scope.
 * Attaching to a window fills the hint and text from the view model and then subscribes to changes
 * on both sides, and detaching removes both handlers. Each handler compares the entry's text with
 * Value before writing, so an update from one side does not bounce back to the other.
 */
#nullable enable
using System;
using System.ComponentModel;
using Android.Content;
using Android.Text;
using Android.Views.InputMethods;
using Android.Widget;
using Geode.Core.ViewModel;
using Google.Android.Material.TextField;
using GARRINIX.Devices.Configurations;

namespace Geode.Droid.Views.Configuration
{
    /// <summary>
    /// Specifies a specialized view for entering text values.
    /// </summary>
    public sealed class StringConfigurationView : TextInputLayout
    {
        private readonly StringParameterViewModel _viewModel;


        /// <summary>
        /// Instantiates a new instance of this class with the specified parameters.
        /// </summary>
        /// <param name="context">
        /// A <see cref="Context"/> that is used to access the application's theme.
        /// </param>
        /// <param name="viewModel">
        /// The <see cref="StringParameterViewModel"/> that is the source of data for this <see cref="View"/>.
        /// </param>
        public StringConfigurationView(Context context, StringParameterViewModel viewModel)
            : base(context)
        {
            _viewModel = viewModel;
            this.LayoutParameters = new LinearLayout.LayoutParams(MatchParent, WrapContent);

            // The EditText is added as a child so the TextInputLayout can draw the floating hint
            // and the end icon around it.
            this.InnerEntry = new EditText(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(MatchParent, WrapContent)
            };
            this.InnerEntry.SetSelectAllOnFocus(true);
            this.AddView(this.InnerEntry);

            // This runs after InnerEntry is assigned because ApplyInputType writes to it and may
            // set the password toggle icon.
            this.ApplyInputType();
            this.InnerEntry.ImeOptions = ImeAction.Done;
        }


        /// <summary>
        /// This is assigned only in the constructor and stays the same EditText for the life of the
        /// view.
        /// </summary>
        public EditText InnerEntry
        {
            get;
        }


        private void ApplyInputType()
        {
            // Scopes with no case of their own fall back to ClassText. NumericPassword is the only
            // scope that also gets the show or hide toggle below.
            this.InnerEntry.InputType = _viewModel.StringParameter.InputScope switch
            {
                InputScope.Default => InputTypes.ClassText,
                InputScope.AlphanumericHalfWidth => InputTypes.ClassText,
                InputScope.AlphanumericFullWidth => InputTypes.ClassText,
                InputScope.Alphanumeric => InputTypes.ClassText | InputTypes.TextVariationUri,
                InputScope.Digits => InputTypes.ClassNumber,
                InputScope.FilterFormat => InputTypes.ClassPhone,
                InputScope.Formatted => InputTypes.ClassText,
                InputScope.Url => InputTypes.ClassText | InputTypes.TextVariationEmailAddress,
                InputScope.EmailSmtpAddress => InputTypes.ClassText | InputTypes.TextVariationEmailAddress,
                InputScope.NumericPassword => InputTypes.ClassText | InputTypes.TextVariationPassword,
                InputScope.TelephoneNumber => InputTypes.ClassNumber ,
                _ => InputTypes.ClassText,
            };

            if (_viewModel.StringParameter.InputScope == InputScope.NumericPassword)
            {
                this.EndIconMode = TextInputLayout.EndIconPasswordToggle;
            }
        }


        private void OnAfterTextChanged(object? sender, AfterTextChangedEventArgs e)
        {
            // Writing Value raises PropertyChanged. The handler then writes Text back only when it
            // differs, so this early return and that check together stop an endless update cycle.
            if (this.InnerEntry.Text == _viewModel.Value)
            {
                return;
            }

            // Example: if Original is null and the user deletes every character, Value is set back
            // to null rather than to the empty text.
            if (string.IsNullOrEmpty(_viewModel.Original) && string.IsNullOrEmpty(this.InnerEntry.Text))
            {
                // Empty strings are not accepted; keep the original value.
                _viewModel.Value = _viewModel.Original;
            }
            else
            {
                _viewModel.Value = this.InnerEntry.Text;
            }
        }
        

        /// <inheritdoc/>
        protected override void OnAttachedToWindow()
        {
            // The hint and text are set before AfterTextChanged is subscribed, so loading the
            // initial value does not write it straight back into the view model.
            base.OnAttachedToWindow();

            this.Hint = _viewModel.DisplayName;
            this.InnerEntry.Text = _viewModel.Value;

            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            this.InnerEntry.AfterTextChanged += this.OnAfterTextChanged;
        }


        /// <inheritdoc/>
        protected override void OnDetachedFromWindow()
        {
            // Both handlers are removed here, matching the two added on attach. A view that is
            // attached again therefore does not receive each event twice.
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            this.InnerEntry.AfterTextChanged -= this.OnAfterTextChanged;

            base.OnDetachedFromWindow();
        }


        /// <summary>
        /// Handles the event 
        /// <see cref="INotifyPropertyChanged.PropertyChanged"/> for the associated
        /// <see cref="ViewModel"/>.
        /// </summary>
        /// <param name="sender">
        /// Object that sent the event.
        /// </param>
        /// <param name="e">
        /// <see cref="PropertyChangedEventArgs"/> containing the event data.
        /// </param>
        private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is StringParameterViewModel)
            {
                switch (e.PropertyName)
                {
                    case nameof(StringParameterViewModel.Value):
                        // The comparison skips assigning identical text. Setting Text would
                        // otherwise raise AfterTextChanged again.
                        if (this.InnerEntry.Text != _viewModel.Value)
                        {
                            this.InnerEntry.Text = _viewModel.Value;
                        }

                        break;
                }
            }
        }
    }
}
