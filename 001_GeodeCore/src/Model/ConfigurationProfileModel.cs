/*
 * Holds one saved configuration profile for a receiver and the application: the enabled NMEA
 * sentence, talker and JMode sets, rates and correction choices, display settings, and NTRIP
 * connection details. Most settings are nullable, so a profile can leave a value unset. Matches
 * decides whether two profiles carry the same settings, ignoring name and selection state.
 * UpdateInPlace copies another profile's values into this instance, so anything already holding a
 * reference to it sees the new values.
 */
using SELVEREN.Common.Core.Units;
using GARRINIX.Devices;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Nmea;
using GARRINIX.Ntrip;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Geode.Core.Model {
    public class ConfigurationProfileModel {
        #region Auto properties
        /// <summary>
        /// Newtonsoft skips this property on both serialization and deserialization, so a profile
        /// read from JSON always starts with the initializer value of false.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected { get; set; } = false;

        public string ProfileName { get; set; }

        /// <summary>
        /// Matches compares this set by its members. UpdateInPlace assigns it by reference, so
        /// after that call both profiles hold the same HashSet instance.
        /// </summary>
        public HashSet<HemisphereNmeaSentences> EnabledNmeaStrings { get; set; }

        public HashSet<NmeaTalker> EnabledNmeaTalkers { get; set; }

        public ReceiverUpdateRates? UpdateRate { get; set; }

        public BaudRate? BaudRate { get; set; }

        public int? NmeaPrecision { get; set; }

        public int? MaskAngle { get; set; }

        public CorrectionOption? CorrectionSource { get; set; }

        public SBAS? Sbas { get; set; }

        public BatteryReportRate? BatteryReportRate { get; set; }

        public HashSet<JMode> EnabledJModes { get; set; }

        public UnitSystem? ApplicationUnits { get; set; }

        public PositionFormat.PositionFormatEnum? ApplicationPositionFormat { get; set; }

        public bool? ApplicationShowHemisphere { get; set; }

        public string NtripCaster { get; set; }

        public string NtripPort { get; set; }

        public string NtripUsername { get; set; }

        public string NtripPassword { get; set; }

        public bool? NtripSendGga { get; set; }

        public string NtripMountPoint { get; set; }

        public RtkProtocol? NtripRtkProtocol { get; set; }

        public string NtripDirectIpHostName { get; set; }

        public string NtripDirectIpPort { get; set; }

        public bool? NtripUseTlsSsl { get; set; }

        public bool? NtripUseProxyServer { get; set; }

        public string NtripProxyServerName { get; set; }

        public string NtripProxyServerPort { get; set; }
        #endregion

        /// <summary>
        /// Neither ProfileName nor IsSelected takes part in the comparison. A null other throws
        /// NullReferenceException on the first member access. Each set field matches when both
        /// sides are the same reference, or when both are non-null and hold the same members. A
        /// null set and an empty set do not match.
        /// </summary>
        public bool Matches(ConfigurationProfileModel other) {

            // A null BaudRate on either side matches any value. For the later NTRIP fields, a
            // default on this side (Radio, empty string or false) also matches null on the other
            // side, but not the other way round. For example, this Radio against other null gives
            // true, while this null against other Radio gives false. So a.Matches(b) can differ
            // from b.Matches(a).
            return
                ((EnabledNmeaStrings == other.EnabledNmeaStrings) || ((EnabledNmeaStrings != null) && (other.EnabledNmeaStrings != null) && EnabledNmeaStrings.SetEquals(other.EnabledNmeaStrings))) &&
                ((EnabledNmeaTalkers == other.EnabledNmeaTalkers) || ((EnabledNmeaTalkers != null) && (other.EnabledNmeaTalkers != null) && EnabledNmeaTalkers.SetEquals(other.EnabledNmeaTalkers))) &&
                UpdateRate == other.UpdateRate &&
                (BaudRate == other.BaudRate || BaudRate == null || other.BaudRate == null) &&
                NmeaPrecision == other.NmeaPrecision &&
                MaskAngle == other.MaskAngle &&
                CorrectionSource == other.CorrectionSource &&
                Sbas == other.Sbas &&
                BatteryReportRate == other.BatteryReportRate &&
                ((EnabledJModes == other.EnabledJModes) || ((EnabledJModes != null) && (other.EnabledJModes != null) && EnabledJModes.SetEquals(other.EnabledJModes))) &&
                ApplicationUnits == other.ApplicationUnits &&
                ApplicationPositionFormat == other.ApplicationPositionFormat &&
                ApplicationShowHemisphere == other.ApplicationShowHemisphere &&
                NtripCaster == other.NtripCaster &&
                NtripPort == other.NtripPort &&
                NtripUsername == other.NtripUsername &&
                NtripPassword == other.NtripPassword &&
                NtripSendGga == other.NtripSendGga &&
                NtripMountPoint == other.NtripMountPoint &&
                (NtripRtkProtocol == other.NtripRtkProtocol || (NtripRtkProtocol == RtkProtocol.Radio && other.NtripRtkProtocol == null)) &&
                (NtripDirectIpHostName == other.NtripDirectIpHostName || (NtripDirectIpHostName == string.Empty && other.NtripDirectIpHostName == null)) &&
                (NtripDirectIpPort == other.NtripDirectIpPort || (NtripDirectIpPort == string.Empty && other.NtripDirectIpPort == null)) &&
                (NtripUseTlsSsl == other.NtripUseTlsSsl || (NtripUseTlsSsl == false && other.NtripUseTlsSsl == null)) &&
                (NtripUseProxyServer == other.NtripUseProxyServer || (NtripUseProxyServer == false && other.NtripUseProxyServer == null)) &&
                (NtripProxyServerName == other.NtripProxyServerName || (NtripProxyServerName == string.Empty && other.NtripProxyServerName == null)) &&
                (NtripProxyServerPort == other.NtripProxyServerPort || (NtripProxyServerPort == string.Empty && other.NtripProxyServerPort == null));

        }

        /// <summary>
        /// Every property is overwritten, including ProfileName and IsSelected, except where noted
        /// below. The three sets are shared rather than copied, so a later Add or Remove through
        /// either profile changes both.
        /// </summary>
        public void UpdateInPlace(ConfigurationProfileModel other) {
            ProfileName = other.ProfileName;
            IsSelected = other.IsSelected;
            EnabledNmeaStrings = other.EnabledNmeaStrings;
            EnabledNmeaTalkers = other.EnabledNmeaTalkers;
            UpdateRate = other.UpdateRate;
            // When the source has no baud rate, the current one is kept. This matches how Matches
            // treats a null BaudRate as equal to any value.
            if(other.BaudRate != null) {
                BaudRate = other.BaudRate;
            }
            NmeaPrecision = other.NmeaPrecision;
            MaskAngle = other.MaskAngle;
            CorrectionSource = other.CorrectionSource;
            Sbas = other.Sbas;
            BatteryReportRate = other.BatteryReportRate;
            EnabledJModes = other.EnabledJModes;
            ApplicationUnits = other.ApplicationUnits;
            ApplicationPositionFormat = other.ApplicationPositionFormat;
            ApplicationShowHemisphere = other.ApplicationShowHemisphere;
            NtripCaster = other.NtripCaster;
            NtripPort = other.NtripPort;
            NtripUsername = other.NtripUsername;
            NtripPassword = other.NtripPassword;
            NtripSendGga = other.NtripSendGga;
            NtripMountPoint = other.NtripMountPoint;
            // Null values copy straight across here. They are not replaced with Radio, empty or
            // false, so the defaults Matches accepts on this side are not restored.
            NtripRtkProtocol = other.NtripRtkProtocol;
            NtripDirectIpHostName = other.NtripDirectIpHostName;
            NtripDirectIpPort = other.NtripDirectIpPort;
            NtripUseTlsSsl = other.NtripUseTlsSsl;
            NtripUseProxyServer = other.NtripUseProxyServer;
            NtripProxyServerName = other.NtripProxyServerName;
            NtripProxyServerPort = other.NtripProxyServerPort;
        }
    }
}
