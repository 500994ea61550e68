/*
 * Drives the toolbar battery icon and percentage text from the battery of the configured device
 * exposed by MainViewModel. It watches MainViewModel for a new configured device and moves its
 * PropertyChanged subscription to that device. Battery changes on the device redraw the icon by
 * toggling layer alphas in a LayerDrawable. Tapping the icon selects the device or, without one,
 * opens device setup. Dispose removes the view model subscriptions.
 */
namespace Geode.Droid.ViewModels.Toolbar;

using Android.Graphics.Drawables;
using Android.Widget;
using GalaSoft.MvvmLight;
using Geode.Core.ViewModel;
using GARRINIX;
using System;
using System.Reactive.Linq;

public class BatteryIconViewModel : IDisposable
{
    private readonly ImageView _battery;
    private readonly TextView _batteryPercentage;
    private readonly MainViewModel _viewModel;

    private BatteryInfo? _batteryInfo;
    private ConfiguredDeviceViewModel? _configuredDevice;

    /// <summary>
    /// Wires up handlers first and then pulls the current configured device, so the icon shows an
    /// existing battery state without waiting for a property change.
    /// </summary>
    public BatteryIconViewModel(ImageView battery, TextView batteryPercentage, MainViewModel viewModel)
    {
        _battery = battery;
        _batteryPercentage = batteryPercentage;
        _viewModel = viewModel;

        _battery.Click += OnClick;

        _viewModel.PropertyChanged += OnMainViewModelPropertyChanged;
        UpdateConfiguredDevice();
    }

    public void Dispose()
    {
        _viewModel.PropertyChanged -= OnMainViewModelPropertyChanged;
        if (_configuredDevice is not null)
        {
            _configuredDevice.PropertyChanged -= OnConfiguredDeviceInfoPropertyChanged;
        }
    }

    /// <summary>
    /// Hides a layer through its alpha rather than its visibility, so every layer of the
    /// LayerDrawable keeps its place while hidden.
    /// </summary>
    private void DrawableSetVisible(Drawable drawable, bool visible)
    {
        drawable.SetAlpha(visible ? 255 : 0);
    }

    private void OnClick(object? sender, EventArgs e)
    {
        if (_configuredDevice is not null)
        {
            _configuredDevice.SelectCommand?.Execute(null);
        }
        else
        {
            _viewModel.ShowDeviceSetupScreen();
        }
    }

    /// <summary>
    /// Only BatteryInfo changes on the device trigger a redraw; other device properties are
    /// ignored.
    /// </summary>
    private void OnConfiguredDeviceInfoPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (sender is ConfiguredDeviceViewModel)
        {
            switch (e.PropertyName)
            {
                case nameof(ConfiguredDeviceViewModel.BatteryInfo):
                    UpdateBattery();
                    break;
            }
        }
    }

    private void OnMainViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (sender is MainViewModel)
        {
            switch (e.PropertyName)
            {
                case nameof(MainViewModel.ConfiguredDeviceInfo):
                    UpdateConfiguredDevice();
                    break;
            }
        }
    }

    private void UpdateBattery()
    {
        // Without a device, or without battery support, the icon is hidden but keeps its layout
        // space, and the text is cleared.
        if (_configuredDevice is null || !_configuredDevice.BatteryIsAvailable)
        {
            _battery.Visibility = Android.Views.ViewStates.Invisible;
            _batteryPercentage.Text = string.Empty;
            return;
        }

        // Returns early when the device still reports the same battery info as the last redraw.
        if (_batteryInfo == _configuredDevice.BatteryInfo)
        {
            return;
        }

        _batteryInfo = _configuredDevice.BatteryInfo;

        _battery.Visibility = Android.Views.ViewStates.Visible;
        _batteryPercentage.Text = $"{_batteryInfo.Percentage}%";

        // Expects the image's drawable to be a LayerDrawable that contains all six layer ids; the
        // cast throws otherwise.
        var batteryLayerDrawable = (LayerDrawable)_battery.Drawable!;
        var flashDrawable = batteryLayerDrawable.FindDrawableByLayerId(Resource.Id.batteryFlash);
        var hollowDrawable = batteryLayerDrawable.FindDrawableByLayerId(Resource.Id.batteryBackground);
        var firstQuarterDrawable = batteryLayerDrawable.FindDrawableByLayerId(Resource.Id.batteryLevel);
        var secondQuarterDrawable = batteryLayerDrawable.FindDrawableByLayerId(Resource.Id.batteryLevel2);
        var thirdQuarterDrawable = batteryLayerDrawable.FindDrawableByLayerId(Resource.Id.batteryLevel3);
        var fourthQuarterDrawable = batteryLayerDrawable.FindDrawableByLayerId(Resource.Id.batteryLevel4);

        // Level bars light up cumulatively. For example, 60% shows the first three bars and hides
        // the fourth, and 10% or less shows none.
        var firstQuarter = _batteryInfo.Percentage > 10;
        var secondQuarter = _batteryInfo.Percentage > 30;
        var thirdQuarter = _batteryInfo.Percentage > 55;
        var fourthQuarter = _batteryInfo.Percentage > 80;

        DrawableSetVisible(firstQuarterDrawable, firstQuarter);
        DrawableSetVisible(secondQuarterDrawable, secondQuarter);
        DrawableSetVisible(thirdQuarterDrawable, thirdQuarter);
        DrawableSetVisible(fourthQuarterDrawable, fourthQuarter);

        // While charging, the flash layer is hidden and the hollow background is shown; Normal and
        // Fault do the opposite. Unknown leaves both layers as they were.
        switch (_batteryInfo.Status)
        {
            case BatteryState.Unknown:
                break;
            case BatteryState.OnCharge:
                DrawableSetVisible(flashDrawable, visible: false);
                DrawableSetVisible(hollowDrawable, visible: true);
                break;
            case BatteryState.Fault:
            case BatteryState.Normal:
                DrawableSetVisible(flashDrawable, visible: true);
                DrawableSetVisible(hollowDrawable, visible: false);
                break;
        }
    }

    /// <summary>
    /// Detaches from the previous device before attaching to the new one, so a device replaced in
    /// MainViewModel no longer triggers redraws here.
    /// </summary>
    private void UpdateConfiguredDevice()
    {
        if (_configuredDevice is not null)
        {
            _configuredDevice.PropertyChanged -= OnConfiguredDeviceInfoPropertyChanged;
        }

        if (_viewModel.ConfiguredDeviceInfo is not null)
        {
            _configuredDevice = _viewModel.ConfiguredDeviceInfo;

            _configuredDevice.PropertyChanged += OnConfiguredDeviceInfoPropertyChanged;
            UpdateBattery();
        }
    }
}
