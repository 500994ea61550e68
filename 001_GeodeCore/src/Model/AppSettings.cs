/*
 * Holds application preferences that are read once from local storage, or built from defaults when
 * storage has none, and cached in the static Settings property. Save writes the instance back
 * through storage and then raises Saved. The CurrentUnits and IsDeveloperMode setters raise their
 * change events only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SELVEREN.Common.Core.Units;
using Newtonsoft.Json;

namespace Geode.Core.Model
{
    public class AppSettings
    {
        public event EventHandler DeveloperModeChanged;

        public event EventHandler Saved;

        public event EventHandler UnitsChanged;

        public List<ConfigurationProfileModel> ConfigurationProfiles { get; set; }

        private UnitSystem _currentUnits;

        public UnitSystem CurrentUnits
        {
            get { return _currentUnits; }
            set
            {
                // Assigning the unit system already in use is a no-op, so UnitsChanged fires only
                // on a real change.
                if (_currentUnits != value)
                {
                    _currentUnits = value;
                    RaiseUnitsChanged();
                }
            }
        }

        [DefaultValue(true)]
        public bool EnableLocationDriver { get; set; }

        [DefaultValue(true)]
        public bool EnablePortVirtualization { get; set; }

        public bool EnableTcpServer { get; set; }

        public GnssSettings GnssSettings { get; set; }

        private bool _isDeveloperMode;

        public bool IsDeveloperMode
        {
            get { return _isDeveloperMode; }
            set
            {
                if (_isDeveloperMode != value)
                {
                    _isDeveloperMode = value;
                    DeveloperModeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public int[] LocationItemOrder { get; set; }

        public bool UseAlternativeSpeedUnits { get; set; }

        protected static AppSettings Settings { get; private set; }

        /// <summary>
        /// After the first call, every later call returns the cached instance and ignores the
        /// storage argument.
        /// </summary>
        public static AppSettings Get(IStorageManager storage)
        {
            if (Settings != null)
                return Settings;
            Settings = GetInternal(storage);
            return Settings;
        }

        private static AppSettings GetInternal(IStorageManager storage)
        {
            var settings = storage.Local.GetAppSettings();

            // A null result from storage means nothing was saved yet, so defaults are used.
            if (settings == null)
                settings = LoadDefaults();

            return settings;
        }

        private static AppSettings LoadDefaults()
        {
            // The units are assigned to the backing field instead of through CurrentUnits, so
            // building the defaults raises no UnitsChanged event.
            return new AppSettings 
            {
                _currentUnits = default(UnitSystem),
                GnssSettings = GnssSettings.Defaults,
                EnableLocationDriver = true,
                EnablePortVirtualization = false,
                IsDeveloperMode = false,
                ConfigurationProfiles = new List<ConfigurationProfileModel>()
            };
        }

        protected virtual void RaiseSaved()
        {
            // Copying the delegate to a local keeps the invoked list fixed even if a handler
            // unsubscribes concurrently.
            EventHandler handler = Saved;
            handler?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void RaiseUnitsChanged()
        {
            EventHandler handler = UnitsChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        public void Save(IStorageManager storage)
        {
            // Saved is raised only after SaveAppSettings returns; if it throws, listeners are not
            // notified.
            storage.Local.SaveAppSettings(this);
            RaiseSaved();
        }
    }
}
