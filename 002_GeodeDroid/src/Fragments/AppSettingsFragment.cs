/*
 * Shows the app preferences screen and keeps its controls and the settings view models in step in
 * both directions. LoadViewModel takes the screen's AppSettingsViewModel, picks the units and
 * position-format settings out of its Settings list and subscribes to their PropertyChanged. It
 * has to run before OnCreateView, which reads those view models to set the initial button states.
 * Clicks write to the view models, and their PropertyChanged events come back through
 * UnitsSettingsChanged and PositionFormatChanged to set Selected or Checked. The mock location
 * checkbox works with a provider resolved from App.IoC rather than the view model, and OnDestroy
 * removes the subscriptions made here.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using Geode.Core.Services;
using Geode.Core.ViewModel;
using Geode.Droid.Adapters.SavedFiles;
using Geode.Droid.ViewModels;
using Google.Android.Material.FloatingActionButton;
using Mvvm.Core;
using System.ComponentModel;
using Application = Android.App.Application;

namespace Geode.Droid.Fragments
{
    public class AppSettingsFragment : FragmentBase
    {
        private Button _decimalDegreesButton;
        private Button _unitsFeetButton;
        private Button _unitsMetricButton;
        private Button _degreesMinSecButton;
        private Button _degreesMinutesButton;
        private CheckBox _showHemisphereCheckBox;
        private FloatingActionButton _saveButton;
        /// <summary>
        /// Both are assigned only in LoadViewModel and are null until then, yet the initial states
        /// and click handlers set up in OnCreateView read them.
        /// </summary>
        private ApplicationUnitsSettingViewModel _unitsSettingViewModel;
        private PositionFormatSettingViewModel _positionFormatSettingViewModel;
        /// <summary>
        /// Resolved from App.IoC in OnCreateView, so OnResume and OnDestroy, which use
        /// _mockLocation, assume a view has been created.
        /// </summary>
        private IMockLocationProvider _mockLocation;
        private CheckBox _mockLocationToggle;
        private TextView _mockLocationDescToggle;
        private TextView _mockLocationDesc;
        private IAnalytics _analytics;

        public AppSettingsViewModel ViewModel { get; set; }
        protected override string Title { get; } = "App Preferences";

        public override void LoadViewModel(ScreenChangeMessage msg)
        {
            base.LoadViewModel(msg);

            // The cast throws InvalidCastException if the message carries a view model of another
            // type.
            ViewModel = (AppSettingsViewModel) msg.GetViewModel();
            ViewModel.SaveCommand.CanExecuteChanged += SaveCommandOnCanExecuteChanged;

            // Settings is matched by runtime type. Kinds other than these two are ignored, and if
            // a kind appears twice the field keeps the last one while both stay subscribed.
            foreach (var viewModel in ViewModel.Settings)
            {
                switch (viewModel)
                {
                    case ApplicationUnitsSettingViewModel applicationUnitsSettingViewModel:
                        _unitsSettingViewModel = applicationUnitsSettingViewModel;
                        _unitsSettingViewModel.PropertyChanged += UnitsSettingsChanged;
                        break;
                    case PositionFormatSettingViewModel positionFormatSettingViewModel:
                        _positionFormatSettingViewModel = positionFormatSettingViewModel;
                        _positionFormatSettingViewModel.PropertyChanged += PositionFormatChanged;
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the provider's current flag into the checkbox whenever the provider raises
        /// IsEnabledChanged, no matter where the change came from.
        /// </summary>
        private void MockLocationPropertyChanged(object sender, EventArgs e)
        {
            _mockLocationToggle.Checked = _mockLocation.IsEnabled;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var root = inflater.Inflate(Resource.Layout.fragment_app_settings, container, false);

            // Unit Controls
            _unitsFeetButton = root.FindViewById<Button>(Resource.Id.unitsFeetButton);
            _unitsFeetButton.Click += SelectImperialUnits;
            // Each button's Selected state comes from its own flag, so the pair shows exactly what
            // the view model holds.
            _unitsFeetButton.Selected = _unitsSettingViewModel.IsImperial;
            _unitsMetricButton = root.FindViewById<Button>(Resource.Id.unitsMetricButton);
            _unitsMetricButton.Click += SelectMetricUnits;
            _unitsMetricButton.Selected = _unitsSettingViewModel.IsMetric;

            _decimalDegreesButton = root.FindViewById<Button>(Resource.Id.decimalDegreesButton);
            // A format button only ever sets its own flag to true. The other buttons lose their
            // selection only if the view model raises PropertyChanged for their flags, which
            // PositionFormatChanged then applies.
            _decimalDegreesButton.Click += (object s, EventArgs e) =>
                {
                    _positionFormatSettingViewModel.IsDecimalDegrees = true;
                };
            _decimalDegreesButton.Selected = _positionFormatSettingViewModel.IsDecimalDegrees;
            _degreesMinutesButton = root.FindViewById<Button>(Resource.Id.degreesMinutesButton);
            _degreesMinutesButton.Click += (object s, EventArgs e) =>
            {
                _positionFormatSettingViewModel.IsDegreesMinutes = true;
            };
            _degreesMinutesButton.Selected = _positionFormatSettingViewModel.IsDegreesMinutes;
            _degreesMinSecButton = root.FindViewById<Button>(Resource.Id.degreesMinSecondsButton);
            _degreesMinSecButton.Click += (object s, EventArgs e) =>
            {
                _positionFormatSettingViewModel.IsDegreesMinutesSeconds = true;
            };
            _degreesMinSecButton.Selected = _positionFormatSettingViewModel.IsDegreesMinutesSeconds;

            _showHemisphereCheckBox = root.FindViewById<CheckBox>(Resource.Id.showHemisphereCheckbox);
            _showHemisphereCheckBox.Checked = _positionFormatSettingViewModel.ShowHemisphere;
            // By the time Click fires, the CheckBox has already toggled Checked. Flipping the view
            // model flag raises ShowHemisphere, and PositionFormatChanged writes the same value
            // back, so the two agree as long as they started equal.
            _showHemisphereCheckBox.Click += (object s, EventArgs e) =>
                {
                    _positionFormatSettingViewModel.ShowHemisphere = !_positionFormatSettingViewModel.ShowHemisphere;
                };

            _saveButton = root.FindViewById<FloatingActionButton>(Resource.Id.fab_save);
            _saveButton.Click += (object s, EventArgs e) =>
                {
                    ViewModel.SaveCommand.Execute(null);
                };
            // Sets the initial state only; later changes arrive through
            // SaveCommandOnCanExecuteChanged.
            _saveButton.Enabled = ViewModel.SaveCommand.CanExecute(null);

            _mockLocation = App.IoC.Get<IMockLocationProvider>();
            _analytics = App.IoC.Get<IAnalytics>();

            _mockLocationToggle = root.FindViewById<CheckBox>(Resource.Id.mockLocationCheckbox);
            _mockLocationToggle.Checked = _mockLocation.IsEnabled;
            _mockLocationToggle.Click += (object s, EventArgs e) =>
            {
                // Checked already holds the new state when Click runs.
                var isChecked = _mockLocationToggle.Checked;

                _mockLocation.IsEnabled = isChecked;
                
                // Reading the flag back after setting it means the analytics event is sent only
                // when the provider actually holds the requested value. Otherwise nothing is
                // logged, and the checkbox keeps showing the request until IsEnabledChanged or
                // OnResume copies the provider's value back.
                if (_mockLocation.IsEnabled == isChecked)
                {
                    // The Option value comes from bool.ToString(), so it is True or False.
                    _analytics.TrackEvent("MockLocation", new Dictionary<string, string>
                    {
                        { "Option", isChecked.ToString() }
                    });
                }
            };

            _mockLocationDescToggle = root.FindViewById<TextView>(Resource.Id.mockLocationDescriptionToggle);
            _mockLocationDesc = root.FindViewById<TextView>(Resource.Id.mockLocationDescription);

            _mockLocationDescToggle.Click += (object s, EventArgs e) =>
            {
                // Any state other than Visible, including Invisible, counts as hidden and gets
                // shown. Hiding uses Gone, so the description takes no layout space.
                if (_mockLocationDesc.Visibility != ViewStates.Visible)
                {
                    _mockLocationDesc.Visibility = ViewStates.Visible;
                }
                else
                {
                    _mockLocationDesc.Visibility = ViewStates.Gone;
                }
            };

            // Subscribed on every view creation and removed first, so recreating the view keeps a
            // single handler.
            _mockLocation.IsEnabledChanged -= MockLocationPropertyChanged;
            _mockLocation.IsEnabledChanged += MockLocationPropertyChanged;
            
            return root;
        }

        public override void OnDestroy()
        {
            // Removing the provider and view model handlers stops them calling into this
            // fragment's views after it is destroyed. The loop finds the same objects
            // LoadViewModel stored and reassigns the fields to them.
            _mockLocation.IsEnabledChanged -= MockLocationPropertyChanged;

            foreach (var viewModel in ViewModel.Settings)
            {
                switch (viewModel)
                {
                    case ApplicationUnitsSettingViewModel applicationUnitsSettingViewModel:
                        _unitsSettingViewModel = applicationUnitsSettingViewModel;
                        _unitsSettingViewModel.PropertyChanged -= UnitsSettingsChanged;
                        break;
                    case PositionFormatSettingViewModel positionFormatSettingViewModel:
                        _positionFormatSettingViewModel = positionFormatSettingViewModel;
                        _positionFormatSettingViewModel.PropertyChanged -= PositionFormatChanged;
                        break;
                }
            }

            base.OnDestroy();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Re-read on each resume so the checkbox shows the provider's flag even if it changed
            // while the fragment was not in front.
            _mockLocationToggle.Checked = _mockLocation.IsEnabled;
        }

        private void PositionFormatChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the control tied to the named property is refreshed. Any other name, including
            // a null or empty one meaning every property changed, falls to default and refreshes
            // nothing.
            switch (e.PropertyName)
            {
                case nameof(PositionFormatSettingViewModel.IsDecimalDegrees):
                    _decimalDegreesButton.Selected = _positionFormatSettingViewModel.IsDecimalDegrees;
                    break;
                case nameof(PositionFormatSettingViewModel.IsDegreesMinutes):
                    _degreesMinutesButton.Selected = _positionFormatSettingViewModel.IsDegreesMinutes;
                    break;
                case nameof(PositionFormatSettingViewModel.IsDegreesMinutesSeconds):
                    _degreesMinSecButton.Selected = _positionFormatSettingViewModel.IsDegreesMinutesSeconds;
                    break;
                case nameof(PositionFormatSettingViewModel.ShowHemisphere):
                    _showHemisphereCheckBox.Checked = _positionFormatSettingViewModel.ShowHemisphere;
                    break;
                default:
                    break;
            }
        }

        private void SaveCommandOnCanExecuteChanged(object sender, EventArgs e)
        {
            // CanExecute is asked again on each notification rather than cached.
            _saveButton.Enabled = ViewModel.SaveCommand.CanExecute(null);
        }

        private void SelectImperialUnits(object sender, EventArgs e)
        {
            // Skips the assignment when imperial is already selected, so a repeated tap does not
            // touch the view model.
            if (_unitsSettingViewModel.IsImperial)
            {
                return;
            }

            _unitsSettingViewModel.IsImperial = true;
        }

        private void SelectMetricUnits(object sender, EventArgs e)
        {
            if (_unitsSettingViewModel.IsMetric)
            {
                return;
            }

            _unitsSettingViewModel.IsMetric = true;
        }

        /// <summary>
        /// Each case refreshes only its own button. Switching units clears the other button only if
        /// the view model also raises PropertyChanged for that button's flag.
        /// </summary>
        private void UnitsSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ApplicationUnitsSettingViewModel.IsImperial):
                    _unitsFeetButton.Selected = _unitsSettingViewModel.IsImperial;
                    break;
                case nameof(ApplicationUnitsSettingViewModel.IsMetric):
                    _unitsMetricButton.Selected = _unitsSettingViewModel.IsMetric;
                    break;
            }
        }
    }
}
