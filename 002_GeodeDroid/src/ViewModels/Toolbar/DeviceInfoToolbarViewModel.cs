using System;
using System.Collections.Generic;
using System.Linq;

using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

using Geode.Core.ViewModel;
using Geode.Droid.Fragments;
using JetBrains.Annotations;

namespace Geode.Droid.ViewModels.Toolbar
{
    /// <summary>
    /// Binds the toolbar's title, connect button, battery and correction-source icons and menu to a
    /// MainViewModel. Dispose must be called to drop the view model subscriptions and the child
    /// icon view models.
    /// </summary>
    public class DeviceInfoToolbarViewModel : IDisposable
    {
        private readonly BatteryIconViewModel _batteryIconViewModel;
        private readonly ImageButton _connectedBtn;
        private readonly ProgressBar _connectingIndicator;
        private readonly Android.Content.Context _context;
        private readonly CorrectionSourceIconViewModel _correctionSourceIconViewModel;
        private readonly AndroidX.AppCompat.Widget.Toolbar _toolbar;
        private readonly TextView _toolBarTitle;
        private readonly MainViewModel _viewModel;
        private Android.Views.IMenuItem _debugMenuItem;
        private List<Geode.Core.ViewModel.IMenuItem> _menuItems;

        public DeviceInfoToolbarViewModel(Android.Content.Context context, AndroidX.AppCompat.Widget.Toolbar toolbar,
            MainViewModel coreViewModel)
        {
            _context     = context;
            _toolbar     = toolbar;
            _viewModel   = coreViewModel;
            var batteryIconImageView = _toolbar.FindViewById<ImageView>(Resource.Id.batteryIconImageView);
            var batteryStatusText    = _toolbar.FindViewById<TextView>(Resource.Id.batteryStatusText);
            _batteryIconViewModel =
                new BatteryIconViewModel(batteryIconImageView, batteryStatusText, _viewModel);

            var linearLayout =
                (LinearLayout)_toolbar.FindViewById(Resource.Id.correctionSourceStatusBarIcon);
            _correctionSourceIconViewModel =
                new CorrectionSourceIconViewModel(_context, linearLayout, _viewModel);
            _toolbar.Title            = string.Empty;
            _toolbar.MenuItemClick    += ToolbarOnMenuItemClick;
            // The menu is built before the title and button lookups; it only needs _toolbar and
            // _viewModel.
            UpdateMenu();
            _toolBarTitle    = _toolbar.FindViewById<TextView>(Resource.Id.toolbarTitle);
            _connectedBtn    = _toolbar.FindViewById<ImageButton>(Resource.Id.connectedButton);
            _connectedBtn.Click += OnStatusButtonClick;
            _connectingIndicator = _toolbar.FindViewById<ProgressBar>(Resource.Id.connectingIndicator);
            _connectingIndicator.Visibility = ViewStates.Gone;
            // Sets the initial state once; later changes arrive through OnVMPropertyChanged.
            UpdateToolBar(_viewModel.ConfiguredDeviceInfo);

            _viewModel.PropertyChanged      += OnVMPropertyChanged;
            _viewModel.MenuItems.CollectionChanged += OnMenuItemsCollectionChanged;
        }

        public void Dispose()
        {
            _viewModel.PropertyChanged      -= OnVMPropertyChanged;
            _viewModel.MenuItems.CollectionChanged -= OnMenuItemsCollectionChanged;

            _batteryIconViewModel.Dispose();
            _correctionSourceIconViewModel.Dispose();
        }

        private void OnMenuItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateMenu();
        }

        /// <summary>
        /// With no configured device the button opens device setup instead of selecting a device.
        /// </summary>
        private void OnStatusButtonClick(object sender, EventArgs e)
        {
            if (_viewModel.ConfiguredDeviceInfo != null)
                _viewModel.ConfiguredDeviceInfo.SelectCommand?.Execute(null);
            else
                _viewModel.ShowDeviceSetupScreen(false);
        }

        private void OnVMPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(MainViewModel.ConfiguredDeviceInfo):
                    UpdateToolBar(_viewModel.ConfiguredDeviceInfo);
                    break;
            }
        }

        private void ToolbarOnMenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            // Menu item IDs are assigned as index + 1 in UpdateMenu, so ID 1 maps to
            // _menuItems[0].
            int menuIndex = e.Item.ItemId - 1;
            // IDs beyond the built items fall through to the debug item, which Debug builds add.
            if (menuIndex < _menuItems.Count)
            {
                _menuItems[menuIndex].IsSelected = true;
                _menuItems[menuIndex].SelectedCommand.Execute(null);
            }
            else if (e.Item == _debugMenuItem)
            {
                // Assumes the current activity is an AppCompatActivity; any other type throws on
                // the cast.
                var activity = (AppCompatActivity)App.CurrentActivity;
                var tran     = activity.SupportFragmentManager.BeginTransaction();
                tran.Replace(Resource.Id.fragmentContainer, new DebugFragment())
                    .AddToBackStack(string.Empty);
                tran.Commit();
            }
        }
        
        /// <summary>
        /// Rebuilds the whole menu on every collection change, so IDs always match the current
        /// filtered list.
        /// </summary>
        private void UpdateMenu()
        {
            _toolbar.Menu!.Clear();

            // Bolt items are left out, so menu positions can differ from positions in
            // MainViewModel.MenuItems.
            _menuItems = [.._viewModel.MenuItems.Where(item => item.Icon != GeodeIcon.Bolt)];
            for (int i = 0; i < _menuItems.Count; i++)
            {
                var item = _menuItems[i];
                // Group 0, order 0; ordering relies on insertion order.
                _toolbar.Menu.Add(0, 1 + i, 0, item.Text);
            }
#if DEBUG
            _debugMenuItem = _toolbar.Menu.Add(0, 1 + _menuItems.Count, 0, _context.GetString(Resource.String.debug));
#endif
        }

        /// <summary>
        /// Null means no configured device: shows the "choose connection" prompt with the blue
        /// icon, the same look as a disconnected device.
        /// </summary>
        private void UpdateToolBar([CanBeNull] ConfiguredDeviceViewModel deviceViewModel)
        {
            if (deviceViewModel == null)
            {
                _toolBarTitle.Text = _context.GetString(Resource.String.chooseConnection);
                _connectedBtn.SetImageDrawable(_context.GetDrawable(Resource.Drawable.blue_connect));
                _connectedBtn.SetColorFilter(new(_context.GetColor(Resource.Color.blue)),
                                             PorterDuff.Mode.SrcAtop);
            }
            else
            {
                _toolBarTitle.Text = deviceViewModel.DeviceName;
                if (deviceViewModel.IsConnected)
                {
                    _connectedBtn.SetImageDrawable(_context
                                                  .GetDrawable(Resource.Drawable.green_connect));
                    _connectedBtn.SetColorFilter(new(_context.GetColor(Resource.Color.green)),
                                                 PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    _connectedBtn.SetImageDrawable(_context.GetDrawable(Resource.Drawable.blue_connect));
                    _connectedBtn.SetColorFilter(new(_context.GetColor(Resource.Color.blue)),
                                                 PorterDuff.Mode.SrcAtop);
                }
            }
        }
    }
}
