// Strongly-typed access to the strings of Resources.resx, in the shape of a resource designer
// class. A string added to the .resx needs its property here as well.
using System.Globalization;
using System.Resources;

namespace GARRINIX.Properties
{
    /// <summary>
    /// A strongly-typed resource class for looking up localized strings.
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("GARRINIX.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all resource lookups
        /// using this strongly typed resource class.
        /// </summary>
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Looks up a localized string similar to: E
        /// </summary>
        public static string Abr_E => ResourceManager.GetString("Abr_E", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: N
        /// </summary>
        public static string Abr_N => ResourceManager.GetString("Abr_N", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: S
        /// </summary>
        public static string Abr_S => ResourceManager.GetString("Abr_S", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: W
        /// </summary>
        public static string Abr_W => ResourceManager.GetString("Abr_W", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Advanced
        /// </summary>
        public static string AdvancedConfigGroup => ResourceManager.GetString("AdvancedConfigGroup", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Auto
        /// </summary>
        public static string Auto => ResourceManager.GetString("Auto", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Automotive
        /// </summary>
        public static string Automotive => ResourceManager.GetString("Automotive", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: For use in a car or other road vehicle. Low vertical acceleration assumed.
        /// </summary>
        public static string AutomotiveDescription => ResourceManager.GetString("AutomotiveDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Automatically selects the SBAS service available at the current location
        /// </summary>
        public static string AutoSBASDescription => ResourceManager.GetString("AutoSBASDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The receiver chooses the talker ID from the satellite systems used in the fix
        /// </summary>
        public static string AutoTalkerIdDescription => ResourceManager.GetString("AutoTalkerIdDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Base
        /// </summary>
        public static string Base => ResourceManager.GetString("Base", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Operates the receiver as a base station that sends RTK corrections from a fix...
        /// </summary>
        public static string BaseDescription => ResourceManager.GetString("BaseDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Baud Rate
        /// </summary>
        public static string BaudRate => ResourceManager.GetString("BaudRate", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GNSS position message (position, velocity and accuracy)
        /// </summary>
        public static string Bin1Description => ResourceManager.GetString("Bin1Description", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GLONASS ephemeris information
        /// </summary>
        public static string Bin65Description => ResourceManager.GetString("Bin65Description", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GLONASS L1 code and carrier phase information
        /// </summary>
        public static string Bin66Description => ResourceManager.GetString("Bin66Description", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GPS L1/L2 code and carrier phase information
        /// </summary>
        public static string Bin76Description => ResourceManager.GetString("Bin76Description", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GPS ephemeris information
        /// </summary>
        public static string Bin95Desciption => ResourceManager.GetString("Bin95Desciption", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GPS L1 code and carrier phase information
        /// </summary>
        public static string Bin96Description => ResourceManager.GetString("Bin96Description", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Binary Messages
        /// </summary>
        public static string BinaryMessages => ResourceManager.GetString("BinaryMessages", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Binary messages output by the receiver
        /// </summary>
        public static string BinaryMessagesDescription => ResourceManager.GetString("BinaryMessagesDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Cancel
        /// </summary>
        public static string Cancel => ResourceManager.GetString("Cancel", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Caster Address
        /// </summary>
        public static string CasterAddress => ResourceManager.GetString("CasterAddress", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Configurations
        /// </summary>
        public static string Configurations => ResourceManager.GetString("Configurations", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Custom
        /// </summary>
        public static string Custom => ResourceManager.GetString("Custom", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The receiver modes have been changed from the preset environments
        /// </summary>
        public static string CustomEnvironmentDescription => ResourceManager.GetString("CustomEnvironmentDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Datum reference
        /// </summary>
        public static string DatumReferenceNmeaMessage => ResourceManager.GetString("DatumReferenceNmeaMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Download
        /// </summary>
        public static string Download => ResourceManager.GetString("Download", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Download Mount Points
        /// </summary>
        public static string DownloadMountPoints => ResourceManager.GetString("DownloadMountPoints", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: European Geostationary Navigation Overlay Service (European SBAS)
        /// </summary>
        public static string EgnosDescription => ResourceManager.GetString("EgnosDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Elevation Mask Angle
        /// </summary>
        public static string ElevationMaskAngle => ResourceManager.GetString("ElevationMaskAngle", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Satellites below this elevation angle (in degrees) are not used in the positi...
        /// </summary>
        public static string ElevationMaskAngleDescription => ResourceManager.GetString("ElevationMaskAngleDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Enable ASCII Output
        /// </summary>
        public static string EnableASC => ResourceManager.GetString("EnableASC", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Environment
        /// </summary>
        public static string Environment => ResourceManager.GetString("Environment", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Tunes the receiver for the conditions it is used in
        /// </summary>
        public static string EnvironmentDescription => ResourceManager.GetString("EnvironmentDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Restores the receiver to its factory settings
        /// </summary>
        public static string FactoryResetDescription => ResourceManager.GetString("FactoryResetDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Resetting the receiver restores its factory settings, and all changes made to...
        /// </summary>
        public static string FactoryResetWarning => ResourceManager.GetString("FactoryResetWarning", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Failed to start processing NMEA data
        /// </summary>
        public static string FailedToEnableNmea => ResourceManager.GetString("FailedToEnableNmea", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Failed to start the NTRIP connection: the caster sent an unexpected reply
        /// </summary>
        public static string FailedToInitiateNtripConnection => ResourceManager.GetString("FailedToInitiateNtripConnection", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: No GGA position was received from the receiver to send to the NTRIP caster
        /// </summary>
        public static string FailedToReceiveGga => ResourceManager.GetString("FailedToReceiveGga", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Failed to read the {0} settings from the receiver
        /// </summary>
        public static string FailedToRefreshConfigurations => ResourceManager.GetString("FailedToRefreshConfigurations", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Failed to read the environment setting from the receiver
        /// </summary>
        public static string FailedToRefreshEnvironment => ResourceManager.GetString("FailedToRefreshEnvironment", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Failed to Save
        /// </summary>
        public static string FailedToSave => ResourceManager.GetString("FailedToSave", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Failed to save the {0} message rate to the receiver
        /// </summary>
        public static string FailedToSaveUpdateRate => ResourceManager.GetString("FailedToSaveUpdateRate", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Failed to Set {0} Rate
        /// </summary>
        public static string FailedToSetUpdateRate => ResourceManager.GetString("FailedToSetUpdateRate", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Fast
        /// </summary>
        public static string Fast => ResourceManager.GetString("Fast", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: For fast-moving vehicles: quicker response to changes in speed and direction
        /// </summary>
        public static string FastDescription => ResourceManager.GetString("FastDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Fixed Location
        /// </summary>
        public static string FixLocMode => ResourceManager.GetString("FixLocMode", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Holds the reported position steady while the receiver is stationary
        /// </summary>
        public static string FixLocModeDescription => ResourceManager.GetString("FixLocModeDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Forest
        /// </summary>
        public static string Forest => ResourceManager.GetString("Forest", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: For use under tree canopy and other obstructed sky
        /// </summary>
        public static string ForestEnvironmentDescription => ResourceManager.GetString("ForestEnvironmentDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Improves tracking under tree canopy
        /// </summary>
        public static string ForestModeDescription => ResourceManager.GetString("ForestModeDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GPS Aided GEO Augmented Navigation (Indian SBAS)
        /// </summary>
        public static string GaganDescription => ResourceManager.GetString("GaganDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GNSS satellite fault detection
        /// </summary>
        public static string GBSNMMEADescription => ResourceManager.GetString("GBSNMMEADescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Generic NMEA Receiver
        /// </summary>
        public static string GenericNmeaReceiver => ResourceManager.GetString("GenericNmeaReceiver", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Geode
        /// </summary>
        public static string GeodeReceiverName => ResourceManager.GetString("GeodeReceiverName", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Global positioning system fix data
        /// </summary>
        public static string GGANmeaDescription => ResourceManager.GetString("GGANmeaDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Geographic position, latitude and longitude
        /// </summary>
        public static string GllNmeaDescription => ResourceManager.GetString("GllNmeaDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GLONASS Fix
        /// </summary>
        public static string GlofixMode => ResourceManager.GetString("GlofixMode", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Uses GLONASS satellites in the RTK fixed solution
        /// </summary>
        public static string GloFixModeDescription => ResourceManager.GetString("GloFixModeDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GLONASS
        /// </summary>
        public static string GLONASS => ResourceManager.GetString("GLONASS", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GLONASS is a GNSS operated by Russia.
        /// </summary>
        public static string GLONASSDescription => ResourceManager.GetString("GLONASSDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Sentences from GLONASS or from several satellite systems use the GL or GN tal...
        /// </summary>
        public static string GLTalkerDescription => ResourceManager.GetString("GLTalkerDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GNSS fix data
        /// </summary>
        public static string GnsNmeaDescription => ResourceManager.GetString("GnsNmeaDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GNSS Constellations
        /// </summary>
        public static string GnssConstellations => ResourceManager.GetString("GnssConstellations", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The satellite systems the receiver tracks
        /// </summary>
        public static string GnssConstellationsDescription => ResourceManager.GetString("GnssConstellationsDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Invalid format string. Start with D or I, and use only D, M, S, I, spaces and...
        /// </summary>
        public static string GnssPosition_InvalidFormatString => ResourceManager.GetString("GnssPosition_InvalidFormatString", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GN talker ID on all sentences (multi-GNSS)
        /// </summary>
        public static string GNTalkerIdDescription => ResourceManager.GetString("GNTalkerIdDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GPS
        /// </summary>
        public static string GPS => ResourceManager.GetString("GPS", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GPS is a GNSS operated by the United States.
        /// </summary>
        public static string GpsDescription => ResourceManager.GetString("GpsDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GPS Only
        /// </summary>
        public static string GpsOnlyMode => ResourceManager.GetString("GpsOnlyMode", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Uses GPS satellites only; GLONASS is not used
        /// </summary>
        public static string GpsOnlyModeDescription => ResourceManager.GetString("GpsOnlyModeDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GPS sentences use the GP talker ID
        /// </summary>
        public static string GPTalkerDescription => ResourceManager.GetString("GPTalkerDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GP talker ID on all sentences (GPS)
        /// </summary>
        public static string GPTalkerIdDescription => ResourceManager.GetString("GPTalkerIdDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GNSS range residuals
        /// </summary>
        public static string GrsNmeaDescription => ResourceManager.GetString("GrsNmeaDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GNSS DOP and active satellites
        /// </summary>
        public static string GSANmeaDescription => ResourceManager.GetString("GSANmeaDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GNSS pseudorange error statistics
        /// </summary>
        public static string GSTNmeaDescription => ResourceManager.GetString("GSTNmeaDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: GNSS satellites in view
        /// </summary>
        public static string GSVNmeaDescription => ResourceManager.GetString("GSVNmeaDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Internal GNSS
        /// </summary>
        public static string InternalGNSS => ResourceManager.GetString("InternalGNSS", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The mount point was not found on the caster
        /// </summary>
        public static string InvalidMountpointError => ResourceManager.GetString("InvalidMountpointError", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The caster replied with its source table instead of a data stream:
        /// </summary>
        public static string InvalidMountPointException => ResourceManager.GetString("InvalidMountPointException", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The unit is not a unit of speed
        /// </summary>
        public static string InvalidUnitForSpeed => ResourceManager.GetString("InvalidUnitForSpeed", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: {0:F1} km/h
        /// </summary>
        public static string KphFormat => ResourceManager.GetString("KphFormat", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: L1 Only
        /// </summary>
        public static string L1OnlyMode => ResourceManager.GetString("L1OnlyMode", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Uses L1 signals only
        /// </summary>
        public static string L1OnlyModeDescription => ResourceManager.GetString("L1OnlyModeDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The connection to the NTRIP caster was lost
        /// </summary>
        public static string LostNtripConnectionError => ResourceManager.GetString("LostNtripConnectionError", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Mask Angle
        /// </summary>
        public static string MaskAngle => ResourceManager.GetString("MaskAngle", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Satellites below this elevation angle (in degrees) are not used
        /// </summary>
        public static string MaskAngleDescription => ResourceManager.GetString("MaskAngleDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: {0:F1} m/s
        /// </summary>
        public static string MeterPerSecondFormat => ResourceManager.GetString("MeterPerSecondFormat", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Mixed Mode
        /// </summary>
        public static string MixedMode => ResourceManager.GetString("MixedMode", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Allows a position solution that mixes the available signals
        /// </summary>
        public static string MixedModeDescription => ResourceManager.GetString("MixedModeDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Mount Point
        /// </summary>
        public static string MountPoint => ResourceManager.GetString("MountPoint", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Mount Points
        /// </summary>
        public static string MountPoints => ResourceManager.GetString("MountPoints", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: MTSAT Satellite Augmentation System (Japanese SBAS)
        /// </summary>
        public static string MsasDescription => ResourceManager.GetString("MsasDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: No NMEA data received for {0} ms
        /// </summary>
        public static string NMEADataTimeout => ResourceManager.GetString("NMEADataTimeout", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: NMEA data is arriving at a variable rate
        /// </summary>
        public static string NmeaIsComingAtVariableRate => ResourceManager.GetString("NmeaIsComingAtVariableRate", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: NMEA Logging
        /// </summary>
        public static string NMEALoggingConfigGroup => ResourceManager.GetString("NMEALoggingConfigGroup", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: NMEA Messages
        /// </summary>
        public static string NMEAMessages => ResourceManager.GetString("NMEAMessages", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: NMEA sentences output by the receiver.
        /// </summary>
        public static string NMEAMessagesDescription => ResourceManager.GetString("NMEAMessagesDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Unable to parse NMEA data: no complete sentence found
        /// </summary>
        public static string NmeaParseFailMessage => ResourceManager.GetString("NmeaParseFailMessage", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: NMEA Precision
        /// </summary>
        public static string NmeaPrecisionConfiguration => ResourceManager.GetString("NmeaPrecisionConfiguration", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Number of decimal places in NMEA positions
        /// </summary>
        public static string NmeaPrecisionDescription => ResourceManager.GetString("NmeaPrecisionDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: NMEA Sentences
        /// </summary>
        public static string NMEASentences => ResourceManager.GetString("NMEASentences", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: NMEA sentences output by the receiver
        /// </summary>
        public static string NMEASentencesDescription => ResourceManager.GetString("NMEASentencesDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The NMEA checksum cannot be parsed
        /// </summary>
        public static string NmeaString_ChecksumCannotBeParsed => ResourceManager.GetString("NmeaString_ChecksumCannotBeParsed", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: NMEA Talker ID
        /// </summary>
        public static string NmeaTalkerId => ResourceManager.GetString("NmeaTalkerId", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The talker ID at the start of each NMEA sentence
        /// </summary>
        public static string NmeaTalkerIdDescription => ResourceManager.GetString("NmeaTalkerIdDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: NMEA Time Keep
        /// </summary>
        public static string NMEATimeKeep => ResourceManager.GetString("NMEATimeKeep", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Keeps the NMEA time continuous
        /// </summary>
        public static string NmeaTimeKeepDescription => ResourceManager.GetString("NmeaTimeKeepDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: No Logging Enabled
        /// </summary>
        public static string NoLoggingEnabled => ResourceManager.GetString("NoLoggingEnabled", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Not a valid NTRIP network entry
        /// </summary>
        public static string NtripCasterInvalid => ResourceManager.GetString("NtripCasterInvalid", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: NTRIP Configuration
        /// </summary>
        public static string NTRIPConfiguration => ResourceManager.GetString("NTRIPConfiguration", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: NTRIP
        /// </summary>
        public static string NtripConfigurationGroup => ResourceManager.GetString("NtripConfigurationGroup", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: NTRIP Connection
        /// </summary>
        public static string NTRIPConnection => ResourceManager.GetString("NTRIPConnection", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The NTRIP caster did not accept the username or password
        /// </summary>
        public static string NtripUnauthorized => ResourceManager.GetString("NtripUnauthorized", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Null NMEA
        /// </summary>
        public static string NullNmeaMode => ResourceManager.GetString("NullNmeaMode", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Outputs NMEA sentences with empty fields when there is no position fix
        /// </summary>
        public static string NULLNmeaModeDescription => ResourceManager.GetString("NULLNmeaModeDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Off
        /// </summary>
        public static string Off => ResourceManager.GetString("Off", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: OK
        /// </summary>
        public static string Ok => ResourceManager.GetString("Ok", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Open Sky
        /// </summary>
        public static string OpenSky => ResourceManager.GetString("OpenSky", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: For use with a clear view of the sky
        /// </summary>
        public static string OpenSkyDescription => ResourceManager.GetString("OpenSkyDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Password
        /// </summary>
        public static string PasswordCap => ResourceManager.GetString("PasswordCap", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Pedestrian
        /// </summary>
        public static string Pedestrian => ResourceManager.GetString("Pedestrian", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: For use on foot: low speeds and low accelerations assumed.
        /// </summary>
        public static string PedestrianDescription => ResourceManager.GetString("PedestrianDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: NMEA Receiver (Performance)
        /// </summary>
        public static string PerformanceNMEAReceiverType => ResourceManager.GetString("PerformanceNMEAReceiverType", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Port
        /// </summary>
        public static string Port => ResourceManager.GetString("Port", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Portable
        /// </summary>
        public static string Portable => ResourceManager.GetString("Portable", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: For most applications: moderate speeds and accelerations assumed.
        /// </summary>
        public static string PortableDescription => ResourceManager.GetString("PortableDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: 10 Hz
        /// </summary>
        public static string Rate10Hz => ResourceManager.GetString("Rate10Hz", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: 1 Hz
        /// </summary>
        public static string Rate1Hz => ResourceManager.GetString("Rate1Hz", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: 20 Hz
        /// </summary>
        public static string Rate20Hz => ResourceManager.GetString("Rate20Hz", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: 2 Hz
        /// </summary>
        public static string Rate2Hz => ResourceManager.GetString("Rate2Hz", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: 4 Hz
        /// </summary>
        public static string Rate4Hz => ResourceManager.GetString("Rate4Hz", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: 5 Hz
        /// </summary>
        public static string Rate5Hz => ResourceManager.GetString("Rate5Hz", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Every 5 s
        /// </summary>
        public static string Rate5Sec => ResourceManager.GetString("Rate5Sec", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Receiver Mode
        /// </summary>
        public static string ReceiverMode => ResourceManager.GetString("ReceiverMode", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Operating modes of the receiver
        /// </summary>
        public static string ReceiverModeDescription => ResourceManager.GetString("ReceiverModeDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Receiver Reset
        /// </summary>
        public static string ReceiverReset => ResourceManager.GetString("ReceiverReset", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Restore the receiver's default settings? All changes made to its settings wil...
        /// </summary>
        public static string Reset_Receiver_Prompt => ResourceManager.GetString("Reset_Receiver_Prompt", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Reset Receiver
        /// </summary>
        public static string ResetReceiver => ResourceManager.GetString("ResetReceiver", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Restore Defaults
        /// </summary>
        public static string RestoreDefaults => ResourceManager.GetString("RestoreDefaults", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Recommended minimum specific GNSS data
        /// </summary>
        public static string RMCNmeaDescription => ResourceManager.GetString("RMCNmeaDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Range residuals and estimated position error
        /// </summary>
        public static string RRENmeaDescription => ResourceManager.GetString("RRENmeaDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: SBAS
        /// </summary>
        public static string SBAS => ResourceManager.GetString("SBAS", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Could not read the SBAS settings from the receiver
        /// </summary>
        public static string SBASConfigureWarning => ResourceManager.GetString("SBASConfigureWarning", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Satellite-based augmentation system used for corrections
        /// </summary>
        public static string SBASDescription => ResourceManager.GetString("SBASDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: No SBAS corrections
        /// </summary>
        public static string SbasNoneDescription => ResourceManager.GetString("SbasNoneDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Uses SBAS corrections without RTK
        /// </summary>
        public static string SBASNoRtkDescription => ResourceManager.GetString("SBASNoRtkDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: SBAS, No RTK
        /// </summary>
        public static string SBASNoRtkMode => ResourceManager.GetString("SBASNoRtkMode", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: SBAS Ranging
        /// </summary>
        public static string SbasRanging => ResourceManager.GetString("SbasRanging", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Uses SBAS satellites as extra ranging sources in the position fix
        /// </summary>
        public static string SBASRangingDescription => ResourceManager.GetString("SBASRangingDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: SBAS
        /// </summary>
        public static string SBASSatelliteAckronym => ResourceManager.GetString("SBASSatelliteAckronym", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Satellite-based augmentation systems such as WAAS, EGNOS, MSAS and GAGAN.
        /// </summary>
        public static string SBASUbloxDescription => ResourceManager.GetString("SBASUbloxDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: System for Differential Corrections and Monitoring (Russian SBAS)
        /// </summary>
        public static string SdcmDescription => ResourceManager.GetString("SdcmDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Send Position to Caster
        /// </summary>
        public static string SendGGAToCaster => ResourceManager.GetString("SendGGAToCaster", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Note: turning off a sentence that the location sensor driver reads can stop p...
        /// </summary>
        public static string SensorDriverNmeaMessagesNote => ResourceManager.GetString("SensorDriverNmeaMessagesNote", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Cannot send {0}: the port is closed
        /// </summary>
        public static string SerialPortClosedError => ResourceManager.GetString("SerialPortClosedError", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Soft Reset
        /// </summary>
        public static string SoftReset => ResourceManager.GetString("SoftReset", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Start
        /// </summary>
        public static string Start => ResourceManager.GetString("Start", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Starting...
        /// </summary>
        public static string Starting_ => ResourceManager.GetString("Starting_", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Start NTRIP
        /// </summary>
        public static string StartNTRIP => ResourceManager.GetString("StartNTRIP", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Stationary
        /// </summary>
        public static string Stationary => ResourceManager.GetString("Stationary", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: For a receiver that does not move, such as a base or timing station.
        /// </summary>
        public static string StationaryDescription => ResourceManager.GetString("StationaryDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Stop NTRIP
        /// </summary>
        public static string StopNTRIP => ResourceManager.GetString("StopNTRIP", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: SureTrack
        /// </summary>
        public static string SureTrack => ResourceManager.GetString("SureTrack", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Keeps more satellites in the RTK solution in difficult conditions
        /// </summary>
        public static string SureTrackDescription => ResourceManager.GetString("SureTrackDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The minimum distance cannot be negative
        /// </summary>
        public static string TheMinimumDistanceCannotBeNegative => ResourceManager.GetString("TheMinimumDistanceCannotBeNegative", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The PDOP threshold cannot be negative
        /// </summary>
        public static string ThePdopThresholdCannotBeNegative => ResourceManager.GetString("ThePdopThresholdCannotBeNegative", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Tunnel Mode
        /// </summary>
        public static string TunnelMode => ResourceManager.GetString("TunnelMode", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Reacquires satellites faster after passing under bridges or through tunnels
        /// </summary>
        public static string TunnelModeDescription => ResourceManager.GetString("TunnelModeDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: The receiver is not outputting NMEA data on this port, so the update rate can...
        /// </summary>
        public static string UpdateConfigurationWarning => ResourceManager.GetString("UpdateConfigurationWarning", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Update Rate
        /// </summary>
        public static string UpdateRate => ResourceManager.GetString("UpdateRate", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Update rate changed to {0} ms (was {1} ms)
        /// </summary>
        public static string UpdateRateChanged => ResourceManager.GetString("UpdateRateChanged", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: How often the receiver outputs a position
        /// </summary>
        public static string UpdateRateDescription => ResourceManager.GetString("UpdateRateDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Username
        /// </summary>
        public static string UsernameCap => ResourceManager.GetString("UsernameCap", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Course over ground and ground speed
        /// </summary>
        public static string VTGNmeaDescription => ResourceManager.GetString("VTGNmeaDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Wide Area Augmentation System (North American SBAS)
        /// </summary>
        public static string WAASDescription => ResourceManager.GetString("WAASDescription", resourceCulture);

        /// <summary>
        /// Looks up a localized string similar to: Time and date
        /// </summary>
        public static string ZDANmeaDescription => ResourceManager.GetString("ZDANmeaDescription", resourceCulture);
    }
}
