#nullable enable
using Android.Content;
using Android.Views;
using Geode.Core.ViewModel;
using Geode.Droid.Utilities;
using GalaSoft.MvvmLight.Helpers;
using System.Collections.Generic;

namespace Geode.Droid.Views.Configuration
{
    /// <summary>
    /// Specifies a specialized view for a toggle button parameter.
    /// </summary>
    public sealed class ToggleButtonConfigurationView : ButtonConfigurationView
    {
        private readonly ToggleButtonConfigurationParameterViewModel _viewModel;
        /// <summary>
        /// Bindings are kept so they can be detached. Each attach adds one and each detach removes
        /// them all.
        /// </summary>
        private readonly List<Binding> _bindings = [];


        /// <summary>
        /// Instantiates a new instance of this class with the specified parameters.
        /// </summary>
        /// <param name="context">
        /// A <see cref="Context"/> that is used to access the application's theme.
        /// </param>
        /// <param name="viewModel">
        /// The <see cref="ToggleButtonConfigurationParameterViewModel"/> that is the source of data for this <see cref="View"/>.
        /// </param>
        public ToggleButtonConfigurationView(Context context, ToggleButtonConfigurationParameterViewModel viewModel)
            : base(context, viewModel)
        {
            _viewModel = viewModel;
        }


        /// <inheritdoc/>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Two-way: IsChecked drives Selected, and changes to Selected are written back to
            // IsChecked.
            _bindings.Add(this.SetBinding(() => _viewModel.IsChecked, () => this.Selected, BindingMode.TwoWay));
        }


        /// <inheritdoc/>
        protected override void OnDetachedFromWindow()
        {
            // Releases the bindings before detaching, so repeated attaches do not stack duplicate
            // bindings.
            _bindings.DetachAll();

            base.OnDetachedFromWindow();
        }
    }
}
