/*
 * Feeds positions from the current external GNSS receiver into Android's GPS test provider, so
 * they are reported through the platform's GPS location provider. The constructor checks whether
 * the mock-location app op is allowed and assigns IsEnabled from that result. It then listens for
 * receiver changes on the host, and each change moves the position, satellite and battery
 * subscriptions to the new receiver. Turning IsEnabled on registers, enables and subscribes the
 * test provider; turning it off unsubscribes and removes it. Satellite and battery events only
 * cache their latest values, and each position event packs those values with the position into a
 * location and its extras bundle.
 */
namespace Geode.Droid.ViewModels;

using Android;
using Android.App;
using Android.Content;
using Android.Hardware;
using Android.Locations;
using Android.OS;
using AndroidX.Core.Content;
using Geode.Droid.Utilities;
using SELVEREN.Common.Logging;
using GARRINIX;
using GARRINIX.Devices;
using GARRINIX.Nmea;
using GARRINIX.Positioning;
using GARRINIX.Units;
using Mvvm.Core.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using Environment = System.Environment;
using Resource = Geode.Droid.Resource;

public class MockLocationProvider : IMockLocationProvider
{
    /// <summary>
    /// Request code passed to StartActivityForResult when the warning's OK action opens the
    /// developer settings screen.
    /// </summary>
    private const int ENABLE_MOCK_LOCATIONS = 1;
    private readonly ILogger _logger;
    private readonly IGnssReceiverHost _receiverHost;
    /// <summary>
    /// Null until the host raises CurrentGnssDeviceChanged, so subscribing before that first event
    /// does nothing.
    /// </summary>
    private IGnssReceiver? _currentReceiver;
    /// <summary>
    /// Set from outside through SetDeviceDisplayName and written into the extras as the receiver
    /// model; it stays null until that call.
    /// </summary>
    private string? _deviceName;
    private bool _isEnabled;
    /// <summary>
    /// The two caches are attached to every pushed position and are cleared when the receiver
    /// changes, so values from the previous device are not sent.
    /// </summary>
    private BatteryInfo? _latestBatteryInfo;
    private GnssSatelliteInfo? _latestSatelliteInfo;

    /// <summary>
    /// Raised only by the Cancel action of the mock-location warning, so listeners can read the
    /// reverted IsEnabled value.
    /// </summary>
    public event EventHandler<EventArgs>? IsEnabledChanged;

    public MockLocationProvider(IGnssReceiverHost receiverHost, ILogger logger)
    {
        _receiverHost = receiverHost;
        _logger = logger;

        // This assignment runs the setter. If the app op is allowed and the value is true, Start
        // runs, but no receiver is known yet, so only the provider is registered. If the app op is
        // not allowed, the warning dialog appears during construction.
        IsEnabled = IsMockLocationEnabled();
        // Subscribed after the initial IsEnabled assignment; receiver events are wired up only
        // once this handler runs.
        _receiverHost.CurrentGnssDeviceChanged += RaiseCurrentGnssDeviceChanged;
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            // The app-op check comes before the requested value is used. When mock locations are
            // not allowed, any assignment, true or false, detaches from the receiver, leaves the
            // flag false and shows the dialog that asks the user to allow them.
            if (!IsMockLocationEnabled())
            {
                UnsubscribeFromReceiverEvents();
                _isEnabled = false;
                ShowMockLocationDialog(enable: true);
                return;
            }

            if (value)
            {
                Start();
            }
            else
            {
                Stop();
            }

            // The flag is stored after Start or Stop returns, so it reflects the request even when
            // Start logged a failure.
            _isEnabled = value;
        }
    }

    /// <summary>
    /// Registers the test provider under the GPS provider name and declares altitude, speed and
    /// bearing support, the optional fields PushMockLocation fills.
    /// </summary>
    private void AddProvider(LocationManager locationManager) => locationManager.AddTestProvider(
            LocationManager.GpsProvider,
            requiresNetwork: false,
            requiresSatellite: false,
            requiresCell: false,
            hasMonetaryCost: false,
            supportsAltitude: true,
            supportsSpeed: true,
            supportsBearing: true,
            Power.Low,
            SensorStatus.AccuracyLow);

    private void BatteryInfoReceived(object? sender, BatteryInfoReceivedEventArgs e)
    {
        _latestBatteryInfo = e.BatteryInfo;
    }

    /// <summary>
    /// Packs the clock time as the decimal number hhmmss.sss. For example, 13:45:07.250 gives
    /// 130000 + 4500 + 7 + 0.25 = 134507.25.
    /// </summary>
    private float GetFormattedUtcTime(DateTimeOffset positionTime)
    {
        // Since the location dialog does not use epoch as a 'time' unix time stamp,
        // we need a custom conversion for this decimal formatted utcTime of hhmmss.sss
        return (positionTime.Hour * 10000f) +
            (positionTime.Minute * 100f) +
            positionTime.Second +
            (positionTime.Millisecond / 1000f);
    }

    private void GnssSatelliteInfoReceived(object? sender, GnssSatelliteInfoReceivedEventArgs e)
    {
        _latestSatelliteInfo = e.GnssSatelliteInfo;
    }

    /// <summary>
    /// Checks the mock-location permission by API level. API 29 and up use UnsafeCheckOp, and 23 to
    /// 28 use CheckOp; both require the mode to be Allowed for this app's uid and package. Older
    /// levels read the secure MockLocation setting. Any exception, including one from a null
    /// setting value, leaves the result false.
    /// </summary>
    private static bool IsMockLocationEnabled()
    {
        bool result = false;

        try
        {
            if ((int)Build.VERSION.SdkInt >= 29)
            {
                if (Application.Context.GetSystemService(Context.AppOpsService) is AppOpsManager opsManager)
                {
                    result = opsManager.UnsafeCheckOp(AppOpsManager.OpstrMockLocation, Android.OS.Process.MyUid(), Application.Context.PackageName) == AppOpsManagerMode.Allowed;
                }
            }
            else if ((int)Build.VERSION.SdkInt >= 23)
            {
                if (Application.Context.GetSystemService(Context.AppOpsService) is AppOpsManager opsManager)
                {
                    result = opsManager.CheckOp(AppOpsManager.OpstrMockLocation, Android.OS.Process.MyUid(), Application.Context.PackageName) == AppOpsManagerMode.Allowed;
                }
            }
            else
            {
                // Below API 23 every value other than "0" counts as enabled.
                result = !Android.Provider.Settings.Secure.GetString(Application.Context.ContentResolver, Android.Provider.Settings.Secure.MockLocation).Equals("0");
            }
        }
        catch
        {
            // Ignore exceptions - assume mock locations are not enabled.
        }

        return result;
    }

    private void PositionReceived(object? sender, GnssPositionReceivedEventArgs e)
    {
        // Pairs the new position with whatever satellite and battery info arrived last; either can
        // be null before its first event, and the push then omits those extras.
        PushMockLocation(e.Position, _latestSatelliteInfo, _latestBatteryInfo);
    }

    private void PushMockLocation(GnssPosition position, GnssSatelliteInfo? satelliteInfo, BatteryInfo? batteryInfo)
    {
        // This only logs; the push continues and writes the null or empty name as the receiver
        // model.
        if (string.IsNullOrEmpty(_deviceName))
        {
            _logger.Debug("Waiting for device name to be populated before pushing mock location.");
        }

        _logger.Debug("Pushing mock location");

        // Create a MockLocation with only the bare minimum populated fields.
        DateTimeOffset time = position.TimeStamp ?? DateTimeOffset.UtcNow;
        // The time comes from the position timestamp, or from the current UTC time when there is
        // none, and is stored as Unix milliseconds.
        var location = new MockLocation(LocationManager.GpsProvider)
        {
            Time = time.ToUnixTimeMilliseconds(),
            Latitude = position.Latitude,
            Longitude = position.Longitude,
            Altitude = position.SeaLevelAltitude
        };

        // Speed is converted to metres per second; when the receiver has no speed, the field is
        // left unset.
        if (position.Speed.HasValue && position.Speed.Value is Speed speed)
        {
            location.Speed = Convert.ToSingle(speed.MetersPerSecond);
        }

        if (position.TrueHeading.HasValue)
        {
            location.Bearing = Convert.ToSingle(position.TrueHeading.Value);
        }

        var extraBundle = new Bundle();
        if (position.GeoidalAltitude.HasValue)
        {
            // Altitude starts as sea-level altitude, and the geoidal separation is added to it.
            // For example, 100 m + (-30 m) gives 70 m. The unadjusted sea-level value is still
            // written under its own keys further down.
            location.Altitude += position.GeoidalAltitude.Value;
            extraBundle.PutFloat(
                MockLocationKeys.GeoidalAltitudeKeys,
                Convert.ToSingle(position.GeoidalAltitude.Value));
        }

        // Horizontal accuracy prefers the receiver's estimated error. Without one, it falls back
        // to HDOP times the HRMS factor, so HDOP 2.0 gives 2.0 × 0.3 = 0.6.
        if (position.Accuracy is GnssPositionAccuracy accuracy)
        {
            if (accuracy.EstimatedHorizontalError is double estimatedHorizontalError)
            {
                float hrms = Convert.ToSingle(estimatedHorizontalError);
                location.Accuracy = hrms;
                extraBundle.PutFloat(MockLocationKeys.HrmsKeys, hrms);
            }
            else if (accuracy.HorizontalDilution is double horizontalDilution)
            {
                float hrms = Convert.ToSingle(horizontalDilution) * HRMS;
                location.Accuracy = hrms;
                extraBundle.PutFloat(MockLocationKeys.HrmsKeys, hrms);
            }

            // Vertical error follows the same fallback. For example, VDOP 1.5 × VRMS 0.51 gives
            // 0.765, but it goes only into the extras, because the location itself has no vertical
            // accuracy field here.
            if (accuracy.EstimatedVerticalError is double estimatedVerticalError)
            {
                extraBundle.PutFloat(
                    MockLocationKeys.VrmsKeys,
                    Convert.ToSingle(estimatedVerticalError));
            }
            else if (accuracy.VerticalDilution is double verticalDilution)
            {
                extraBundle.PutFloat(MockLocationKeys.VrmsKeys, Convert.ToSingle(verticalDilution) * VRMS);
            }

            // Raw dilution values are written as well, independently of whether they were used for
            // the RMS fallbacks above.
            if (accuracy.HorizontalDilution is double hDilution)
            {
                extraBundle.PutFloat(MockLocationKeys.HdopKeys, Convert.ToSingle(hDilution));
            }

            if (accuracy.PositionalDilution is double position3DPDOP)
            {
                extraBundle.PutFloat(MockLocationKeys.PdopKeys, Convert.ToSingle(position3DPDOP));
            }

            if (accuracy.VerticalDilution is double vDilution)
            {
                extraBundle.PutFloat(MockLocationKeys.VdopKeys, Convert.ToSingle(vDilution));
            }
        }

        // The key argument is a list of alternative spellings, and the whole list is passed to the
        // bundle writer, as with the other list-typed keys.
        extraBundle.PutInt(MockLocationKeys.SatellitesInFixKeys, position.SatellitesInFix);

        if (satelliteInfo is not null)
        {
            // Six parallel lists that share one index per satellite, so the arrays written to the
            // bundle line up entry by entry.
            var satelliteIds = new List<int>(satelliteInfo.Satellites.Count);
            var satelliteTypes = new List<int>(satelliteInfo.Satellites.Count);
            var satelliteElevations = new List<int>(satelliteInfo.Satellites.Count);
            var satelliteAzimuths = new List<int>(satelliteInfo.Satellites.Count);
            var satelliteSnrs = new List<int>(satelliteInfo.Satellites.Count);
            var satelliteUse = new List<bool>(satelliteInfo.Satellites.Count);

            foreach (var satellite in satelliteInfo.Satellites)
            {
                // Some devices such as the PolaRx5 may not have valid satellite
                // data, especially if not yet tracking satellites. Only add satellites
                // to the mock location where we have a constellation identifier.
                if (satellite.Gsid.HasValue)
                {
                    satelliteIds.Add(satellite.Id);
                    satelliteTypes.Add((int)satellite.Gsid.Value);
                    satelliteElevations.Add(satellite.Elevation);
                    satelliteAzimuths.Add(satellite.Azimuth);
                    satelliteSnrs.Add(satellite.SignalToNoiseRatio);
                    // A UsedInFix value that is null counts as false.
                    satelliteUse.Add(satellite.UsedInFix == true);
                }
            }

            // The in-view count is the number of satellites kept after the Gsid filter. For
            // example, 12 reported satellites with 2 lacking a Gsid gives 10.
            extraBundle.PutInt(MockLocationKeys.SatellitesInViewKeys, satelliteIds.Count);
            extraBundle.PutIntArray("satellitesId", satelliteIds.ToArray());
            extraBundle.PutIntArray("satellitesType", satelliteTypes.ToArray());
            extraBundle.PutIntArray(
                MockLocationKeys.SatellitesElevationKeys,
                satelliteElevations.ToArray());
            extraBundle.PutIntArray("satellitesAzm", satelliteAzimuths.ToArray());
            extraBundle.PutIntArray("satellitesSnr", satelliteSnrs.ToArray());
            extraBundle.PutBooleanArray("satellitesUse", satelliteUse.ToArray());
        }

        // Fix quality is stored as the enum's integer value.
        extraBundle.PutInt(MockLocationKeys.FixQualityKeys, (int)position.FixQuality);

        if (position.AgeOfDifferentialCorrection.HasValue)
        {
            extraBundle.PutFloat(
                MockLocationKeys.DifferentialAgeKeys,
                Convert.ToSingle(position.AgeOfDifferentialCorrection.Value));
        }

        if (position.DifferentialReferenceStationId is not null)
        {
            // Convert.ToInt32 throws if the station id does not fit an int.
            extraBundle.PutInt(
                MockLocationKeys.DifferentialIdKeys,
                Convert.ToInt32(position.DifferentialReferenceStationId.Value));
        }

        extraBundle.PutFloat(MockLocationKeys.SeaLevelAltitudeKey, Convert.ToSingle(position.SeaLevelAltitude));

        // The same sea-level altitude is written under the orthometric height key as well as the
        // sea-level key.
        extraBundle.PutFloat(MockLocationKeys.OrthometricHeightKey, Convert.ToSingle(position.SeaLevelAltitude));

        // Uses the same fallback time as the location's Time field, in the hhmmss.sss form.
        extraBundle.PutFloat(MockLocationKeys.UtcTimeKey, GetFormattedUtcTime(time));
        extraBundle.PutString(MockLocationKeys.MockProviderKey, MockLocationConstants.MockProvider);
        extraBundle.PutString(MockLocationKeys.ReceiverModelKey, _deviceName);
        extraBundle.PutString(MockLocationKeys.PositionSourceKey, MockLocationConstants.PositionSourceExternalDevice);
        extraBundle.PutString(MockLocationKeys.GeoidModelKey, MockLocationConstants.GeoidModelInternal);

        if (batteryInfo != null)
        {
            extraBundle.PutInt(MockLocationKeys.BatteryKey, batteryInfo.Percentage);
        }

        // MakeComplete runs before the extras are attached, and the location is then handed to the
        // GPS test provider.
        location.MakeComplete();
        location.Extras = extraBundle;

        var locationManager =
            (LocationManager?)Application.Context.GetSystemService(Context.LocationService);
        // If the location service cannot be obtained, the push is skipped without an error.
        locationManager?.SetTestProviderLocation(LocationManager.GpsProvider, location);
    }

    private void RaiseCurrentGnssDeviceChanged(object? sender, EventArgs e)
    {
        // The handlers are detached from the old receiver before the field is replaced; otherwise
        // the old receiver would keep pushing positions.
        UnsubscribeFromReceiverEvents();

        _currentReceiver = _receiverHost.Current;
        _latestSatelliteInfo = null;
        _latestBatteryInfo = null;

        // Reattaches only while enabled; when disabled, the new receiver is stored so a later
        // Start can subscribe to it.
        if (IsEnabled)
        {
            SubscribeToReceiverEvents();
        }
    }

    public void SetDeviceDisplayName(string name)
    {
        _deviceName = name;
    }

    /// <summary>
    /// Shows a warning with OK and Cancel actions. OK opens the developer settings screen when an
    /// activity can handle it, and otherwise shows a second warning. Cancel keeps the provider
    /// disabled and raises IsEnabledChanged. The enable argument only selects the allow or revoke
    /// message.
    /// </summary>
    private void ShowMockLocationDialog(bool enable)
    {
        var message = Application.Context.GetString(Resource.String.AllowMockLocations);
        if (!enable)
        {
            message = Application.Context.GetString(Resource.String.RevokeMockLocations);
        }

        UserNotification.SendWarning(
            message,
            Application.Context.GetString(Resource.String.MockLocationWarningTitle),
            UserNotificationAction.ForAction(
                () =>
                {
                    var intent = new Android.Content.Intent(
                    Android.Provider.Settings.ActionApplicationDevelopmentSettings);

                    if (intent.ResolveActivity(App.CurrentActivity.PackageManager) != null)
                    {
                        App.CurrentActivity.StartActivityForResult(intent, ENABLE_MOCK_LOCATIONS);
                    }
                    else
                    {
                        UserNotification.SendWarning(
                            Application.Context.GetString(Resource.String.ActivityNotFound),
                            Application.Context.GetString(Resource.String.NoApplicationDevAppFound));
                    }
                },
                Geode.Core.Properties.Resources.OK),
            UserNotificationAction.ForAction(
                () =>
                {
                    _isEnabled = false;
                    IsEnabledChanged?.Invoke(this, EventArgs.Empty);
                },
                Geode.Core.Properties.Resources.Cancel));
    }

    private void Start()
    {
        LocationManager? locationManager = null;

        try
        {
            _logger.Debug("Adding mock location provider");

            locationManager = (LocationManager?)Application.Context.GetSystemService(Context.LocationService);

            try
            {
                // If registration throws IllegalArgumentException, the existing GPS test provider
                // is removed and registration is retried once. A second failure falls through to
                // the outer catch.
                AddProvider(locationManager!);
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                if (locationManager != null)
                {
                    locationManager.RemoveTestProvider(LocationManager.GpsProvider);
                    AddProvider(locationManager);
                }
            }

            _logger.Debug("Enabling mock location provider.");
            if (locationManager != null)
            {
                locationManager.SetTestProviderEnabled(LocationManager.GpsProvider, true);
            }

            // Subscribing happens last, so positions are pushed only after the provider is
            // registered and enabled.
            SubscribeToReceiverEvents();
        }
        catch (Java.Lang.Exception e)
        {
            // Only Java exceptions are caught here; they are logged and IsEnabled still becomes
            // true in the setter.
            _logger.Error("Failed to start mock location provider", e);
        }
    }

    private void Stop()
    {
        // Detaching happens before the provider is removed, so no push reaches a provider that is
        // being removed. The finally block detaches again on every exit, including the early
        // return when the service is null.
        UnsubscribeFromReceiverEvents();

        _logger.Debug("Stopping mock location provider.");

        var locationService = (LocationManager?)Application.Context.GetSystemService(Context.LocationService);

        try
        {
            if (locationService is null)
            {
                return;
            }

            locationService.RemoveTestProvider(LocationManager.GpsProvider);
        }
        catch (Java.Lang.IllegalArgumentException e)
        {
            // Removing a provider that was never added throws IllegalArgumentException, which is
            // logged at debug level.
            _logger.Debug($"Mock location provider was not registered: {e.Message}");
        }
        finally
        {
            UnsubscribeFromReceiverEvents();
        }
    }

    /// <summary>
    /// Attaches all three handlers to the current receiver; it does nothing when no receiver is set
    /// yet.
    /// </summary>
    private void SubscribeToReceiverEvents()
    {
        if (_currentReceiver is null)
        {
            return;
        }

        _currentReceiver.GnssPositionReceived += PositionReceived;
        _currentReceiver.GnssSatelliteInfoReceived += GnssSatelliteInfoReceived;
        _currentReceiver.BatteryInfoReceived += BatteryInfoReceived;
    }

    /// <summary>
    /// Removing handlers that were never added has no effect, so this can be called repeatedly.
    /// </summary>
    private void UnsubscribeFromReceiverEvents()
    {
        if (_currentReceiver is null)
        {
            return;
        }

        _currentReceiver.GnssPositionReceived -= PositionReceived;
        _currentReceiver.GnssSatelliteInfoReceived -= GnssSatelliteInfoReceived;
        _currentReceiver.BatteryInfoReceived -= BatteryInfoReceived;
    }

    /// <summary>
    /// Extras key names. List-typed entries hold several spellings for the same value, and the
    /// constants are single keys.
    /// </summary>
    private static class MockLocationKeys
    {
        public const string BatteryKey = "battery";
        public static IReadOnlyList<string> DifferentialAgeKeys { get; } = new[] { "age", "diffAge", "diffcorrectionage" };
        public static IReadOnlyList<string> DifferentialIdKeys { get; } = new[] { "diffId", "diffID", "stationId", "refstation" };
        public static IReadOnlyList<string> FixQualityKeys { get; } = new[] { "diffStatus", "status", "postype" };
        public static IReadOnlyList<string> GeoidalAltitudeKeys { get; } = new[] { "undulation", "geoidalSeparation" };
        public const string GeoidModelKey = "geoidModel";
        public static IReadOnlyList<string> HdopKeys { get; } = new[] { "hdop", "HDOP", "Hdop" };
        public static IReadOnlyList<string> HrmsKeys { get; } = new[] { "hrms", "HRMS", "2drms" };
        public const string MockProviderKey = "mockProvider";
        public const string OrthometricHeightKey = "ohgt";
        public static IReadOnlyList<string> PdopKeys { get; } = new[] { "pdop", "PDOP", "Pdop" };
        public const string PositionSourceKey = "positionSource";
        public const string ReceiverModelKey = "receiverModel";
        public const string SatellitesAzimuthKey = "satellitesAzm";
        public static IReadOnlyList<string> SatellitesElevationKeys { get; } = new[] { "satellitesElv", "satellitesElev" };
        public const string SatellitesIdKey = "satellitesId";
        public static IReadOnlyList<string> SatellitesInFixKeys { get; } = new[] { "satellites", "satellitesInUse", "satellitesCount", "usedsatellites" };
        public static IReadOnlyList<string> SatellitesInViewKeys { get; } = new[] { "totalSatInView", "satellitesView", "trackedsatellites" };
        public const string SatellitesSnrKey = "satellitesSnr";
        public const string SatellitesTypeKey = "satellitesType";
        public const string SatellitesUseKey = "satellitesUse";
        public const string SeaLevelAltitudeKey = "mslHeight";
        public const string ThreeDRmsKey = "3drms";
        public static IReadOnlyList<string> VdopKeys { get; } = new[] { "vdop", "VDOP", "Vdop" };
        public static IReadOnlyList<string> VrmsKeys { get; } = new[] { "vrms", "VRMS" };
        public const string UtcTimeKey = "utcTime";
    }

    /// <summary>
    /// Fixed values written into every extras bundle alongside the receiver data.
    /// </summary>
    private static class MockLocationConstants
    {
        public const string GeoidModelInternal = "Internal";
        public const string MockProvider = "GeodeConnect";
        public const string PositionSourceExternalDevice = "External Device (3)";
    }

    /// <summary>
    /// Scale factors applied to HDOP and VDOP when the receiver gives no estimated error. They are
    /// static and writable, so a change affects every instance.
    /// </summary>
    public static float HRMS = 0.3f;
    public static float VRMS = 0.51f;
}
