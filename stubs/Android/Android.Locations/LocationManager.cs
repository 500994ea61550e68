// Part of the plain stand-in for Android, which can't be had here: the device's location service, with the test
// providers an app allowed to mock locations may set up. One per process (Context.GetSystemService).
using System.Collections.Generic;
using Android.Hardware;

namespace Android.Locations
{
    public sealed class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        internal static readonly LocationManager Instance = new LocationManager();

        private readonly Dictionary<string, TestProvider> _testProviders = new Dictionary<string, TestProvider>();

        private LocationManager()
        {
        }

        /// <summary>
        /// Puts a test provider in place of the provider of that name (replacing an earlier test provider).
        /// </summary>
        public void AddTestProvider(string provider, bool requiresNetwork, bool requiresSatellite, bool requiresCell,
            bool hasMonetaryCost, bool supportsAltitude, bool supportsSpeed, bool supportsBearing, Power powerRequirement,
            SensorStatus accuracy)
        {
            lock (_testProviders)
            {
                _testProviders[provider] = new TestProvider();
            }
        }

        /// <summary>
        /// Removes the test provider, and the locations set on it, if there is one.
        /// </summary>
        public void RemoveTestProvider(string provider)
        {
            lock (_testProviders)
            {
                _testProviders.Remove(provider);
            }
        }

        /// <exception cref="Java.Lang.IllegalArgumentException">The provider is not a test provider.</exception>
        public void SetTestProviderEnabled(string provider, bool enabled)
        {
            lock (_testProviders)
            {
                GetTestProvider(provider).Enabled = enabled;
            }
        }

        /// <summary>
        /// Sets the test provider's location, the one apps now get from the provider.
        /// </summary>
        /// <exception cref="Java.Lang.IllegalArgumentException">The provider is not a test provider.</exception>
        public void SetTestProviderLocation(string provider, Location location)
        {
            lock (_testProviders)
            {
                GetTestProvider(provider).Location = location;
            }
        }

        /// <summary>
        /// Gets the last location the provider gave, or null; the stand-in's providers give locations only when they
        /// are enabled test providers.
        /// </summary>
        public Location GetLastKnownLocation(string provider)
        {
            lock (_testProviders)
            {
                return _testProviders.TryGetValue(provider, out var testProvider) && testProvider.Enabled ? testProvider.Location : null;
            }
        }

        private TestProvider GetTestProvider(string provider)
        {
            return _testProviders.TryGetValue(provider, out var testProvider)
                ? testProvider
                : throw new Java.Lang.IllegalArgumentException($"Provider \"{provider}\" is not a test provider");
        }

        private sealed class TestProvider
        {
            public bool Enabled { get; set; }

            public Location Location { get; set; }
        }
    }

    /// <summary>
    /// How much power a location provider needs.
    /// </summary>
    public enum Power
    {
        Low = 1
    }
}
