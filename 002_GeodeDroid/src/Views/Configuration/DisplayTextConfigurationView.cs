#nullable enable
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Utilities;
using Microsoft.Maui.ApplicationModel;

namespace Geode.Droid.Views.Configuration
{
    /// <summary>
    /// Specifies a view for displaying a titled text value.
    /// </summary>
    public sealed class DisplayTextConfigurationView : LinearLayout
    {
        /// <summary>
        /// Exposed as ViewModel elsewhere in this file's comments, but _viewModel is the only
        /// source this view reads from.
        /// </summary>
        private readonly DisplayTextParameterViewModel _viewModel;
        private readonly TextView _title;
        private readonly TextView _description;


        /// <summary>
        /// Instantiates a new instance of this class with the specified parameters.
        /// </summary>
        /// <param name="context">
        /// A <see cref="Context"/> that is used to access the application's theme.
        /// </param>
        /// <param name="viewModel">
        /// The <see cref="DisplayTextParameterViewModel"/> that is the source of data for this <see cref="View"/>.
        /// </param>
        public DisplayTextConfigurationView(Context context, DisplayTextParameterViewModel viewModel)
            : base(context)
        {
            _viewModel = viewModel;
            this.Orientation = Orientation.Vertical;
            this.LayoutParameters = new MarginLayoutParams(MatchParent, WrapContent)
            {
                BottomMargin = PixelConverter.DpToPx(4, context)
            };

            _title = new TextView(context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(WrapContent, WrapContent)
            };
            _title.SetTypeface(_title.Typeface, TypefaceStyle.Bold);

            _description = new TextView(context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(WrapContent, WrapContent)
            };

            this.AddView(_title);
            this.AddView(_description);
        }


        /// <inheritdoc/>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Subscribed only while attached, so a detached view leaves no handler on the view
            // model and is not kept alive through the event.
            _viewModel.PropertyChanged += this.OnViewModelPropertyChanged;

            // Values may have changed while the view was detached, so all three are refreshed here
            // instead of waiting for change notifications.
            this.UpdateText();
            this.UpdateDescription();
            this.UpdateVisibility();
        }


        /// <inheritdoc/>
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            // Mirrors the subscription in OnAttachedToWindow, so each attach leaves exactly one
            // handler on the view model.
            _viewModel.PropertyChanged -= this.OnViewModelPropertyChanged;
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
            // Notifications may arrive on any thread, so each update is posted to the main thread,
            // where Android views must be changed. Other property names are ignored.
            switch (e.PropertyName)
            {
                case nameof(DisplayTextParameterViewModel.DisplayName):
                    MainThread.BeginInvokeOnMainThread(this.UpdateText);
                    break;
                case nameof(DisplayTextParameterViewModel.Value):
                    MainThread.BeginInvokeOnMainThread(this.UpdateDescription);
                    break;
                case nameof(DisplayTextParameterViewModel.IsVisible):
                    MainThread.BeginInvokeOnMainThread(this.UpdateVisibility);
                    break;
            }
        }


        /// <summary>
        /// Updates the text of the <see cref="_description"/>.
        /// </summary>
        private void UpdateDescription()
        {
            _description.Text = _viewModel.Value;
        }


        /// <summary>
        /// Updates the text of the <see cref="_title"/>.
        /// </summary>
        private void UpdateText()
        {
            _title.Text = _viewModel.DisplayName;
        }


        /// <summary>
        /// Update the visibility of the <see cref="View"/>.
        /// </summary>
        private void UpdateVisibility()
        {
            // Gone rather than Invisible, so a hidden parameter takes no space in the layout.
            this.Visibility = _viewModel.IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }

    }
}
