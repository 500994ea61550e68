#nullable enable
using System;
using System.ComponentModel;
using Android.Content;
using System.Runtime.InteropServices;
using Android.Views;
using Android.Widget;
using Geode.Core.ViewModel;
using Android.Runtime;
using Microsoft.Maui.ApplicationModel;
using Geode.Core.Properties;

namespace Geode.Droid.Views.Configuration
{
    /// <summary>
    /// Specifies a specialized view for selecting numeric values.
    /// </summary>
    public sealed class NumericConfigurationView : LinearLayout
    {
        private readonly NumericParameterViewModel _viewModel;
        private ImageButton? _minusButton;
        private ImageButton? _plusButton;
        private TextView? _value;


        /// <summary>
        /// Instantiates a new instance of this class with the specified parameters.
        /// </summary>
        /// <param name="context">
        /// A <see cref="Context"/> that is used to access the application's theme.
        /// </param>
        /// <param name="viewModel">
        /// The <see cref="NumericParameterViewModel"/> that is the source of data for this <see cref="View"/>.
        /// </param>
        public NumericConfigurationView(Context context, NumericParameterViewModel viewModel)
            : base(context)
        {
            _viewModel = viewModel;
            this.LayoutParameters = new ViewGroup.LayoutParams(WrapContent, WrapContent);
            this.Orientation = Orientation.Vertical;
            // Inflation runs in the constructor so that the child views exist before any attach or
            // update touches them.
            this.InflateView(context);
        }


        /// <summary>
        /// Inflates the layout file associated with this <see cref="View"/>, 
        /// extracts the <see cref="View"/>s created, and initializes the 
        /// member variables of this instance.
        /// </summary>
        private void InflateView(Context context)
        {
            View.Inflate(context, Resource.Layout.view_numeric_configuration, this);

            _value = this.FindViewById<TextView>(Resource.Id.value);
            _minusButton = this.FindViewById<ImageButton>(Resource.Id.minus_button);
            _plusButton = this.FindViewById<ImageButton>(Resource.Id.plus_button);

            // Shows the starting value and button states. Later changes arrive through
            // OnViewModelPropertyChanged once the view is attached.
            this.UpdateValue();

            // The null-forgiving operators rely on the layout containing these ids. A missing id
            // fails here, during construction.
            _minusButton!.Click += (_, _) =>
            {
                _viewModel.DecrementCommand.Execute(default);
            };

            _plusButton!.Click += (_, _) =>
            {
                _viewModel.IncrementCommand.Execute(default);
            };

            var units = this.FindViewById<TextView>(Resource.Id.units)!;
            units.Text = _viewModel.Units;
            // Hides the units label when the view model has no units, so no empty gap is left
            // beside the value.
            if (string.IsNullOrEmpty(units.Text))
            {
                units.Visibility = ViewStates.Gone;
            }
        }


        /// <inheritdoc/>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // There is no refresh here, so a value changed while detached is not shown until the
            // next Value notification.
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }


        /// <inheritdoc/>
        protected override void OnDetachedFromWindow()
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;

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
            // Only Value is handled. The enabled state of the buttons is read again together with
            // it.
            if (sender is NumericParameterViewModel)
            {
                switch (e.PropertyName)
                {
                    case nameof(NumericParameterViewModel.Value):
                        UpdateValue();
                        break;
                }
            }
        }


        /// <summary>
        /// Sets the value of <see cref="_value"/> to be the 
        /// <see cref="ConfigurationParameterViewModel{T}.Value"/>
        /// property's value.
        /// </summary>
        private void UpdateValue()
        {
            // The whole update is posted to the main thread, so it may be called from a handler on
            // any thread. The text and both buttons change in one pass.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _value!.Text = _viewModel.Value.ToString();
                // The buttons follow CanExecute, so whatever limits the commands enforce also
                // disable the matching button.
                _minusButton!.Enabled = _viewModel.DecrementCommand.CanExecute(default);
                _plusButton!.Enabled = _viewModel.IncrementCommand.CanExecute(default);
            });
        }
    }
}
