#nullable enable
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Geode.Core.Properties;
using Geode.Core.ViewModel;
using Geode.Droid.Utilities;
using Microsoft.Maui.ApplicationModel;

namespace Geode.Droid.Views.Configuration
{
    /// <summary>
    /// Specifies a custom item's <see cref="View"/> for a <see cref="PickListConfigurationView"/>.
    /// </summary>
    public sealed class PickListConfigurationItemView : TextView
    {
        /// <summary>
        /// Sizes are in dp and are converted to pixels for the display density in the constructor.
        /// </summary>
        private const int ItemMinWidth = 100;
        private const int LetterBoxPadding = 8;
        private const int PillarBoxPadding = 16;
        private PickListItemViewModel? _viewModel;


        /// <summary>
        /// Instantiates a new instance of this class with the specified parameters.
        /// </summary>
        /// <param name="context">
        /// A <see cref="Context"/> that is used to access the application's theme.
        /// </param>
        /// <param name="viewModel">
        /// The <see cref="PickListItemViewModel"/> that is the source of data for this <see cref="View"/>.
        /// </param>
        public PickListConfigurationItemView(Context context, PickListItemViewModel viewModel)
            : base(context, default, Android.Resource.Attribute.SpinnerItemStyle)
        {
            this.ViewModel = viewModel;
            this.Gravity = GravityFlags.Center;

            var letterBoxPadding = PixelConverter.DpToPx(LetterBoxPadding, context);
            var pillarBoxPadding = PixelConverter.DpToPx(PillarBoxPadding, context);
            // Horizontal padding uses the pillar-box value and vertical padding the letter-box
            // value: 16 dp left and right, 8 dp top and bottom.
            this.SetPadding(pillarBoxPadding,
                            letterBoxPadding,
                            pillarBoxPadding,
                            letterBoxPadding);

            this.SetMinWidth(PixelConverter.DpToPx(ItemMinWidth, context));
        }


        /// <summary>
        /// Gets or sets the <see cref="PickListItemViewModel"/> that serves as
        /// the source of data for this <see cref="View"/>.
        /// </summary>
        public PickListItemViewModel? ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                // A null view model shows the None resource text instead of an empty item. The
                // text is set on the main thread, so the setter may be used from any thread.
                MainThread.BeginInvokeOnMainThread(() => Text = _viewModel?.DisplayValue ?? Geode.Core.Properties.Resources.None);
            }
        }
    }
}
