namespace GARRINIX.Devices.Hemisphere
{
    /// <summary>
    /// All configuration items available to Hemisphere firmware
    /// </summary>
    public static class HemisphereConfigurations
    {
        /// <summary>
        /// Key for environment configuration
        /// </summary>
        public const int Environment = 0;
        /// <summary>
        /// Key for NMEA Nmea String Masking configuration
        /// </summary>
        public const int NmeaStrings = 1;
        /// <summary>
        /// Key for the update rate (GPS calculation rate) configuration
        /// </summary>
        public const int UpdateRate = 2;
        /// <summary>
        /// Key for the receiver port baud rate
        /// </summary>
        public const int BaudRate = 3;
        /// <summary>
        /// Key for minimum satellite elevation angle at which the receiver will use for position calculations
        /// </summary>
        public const int Mask = 4;
        /// <summary>
        /// Key for the receiver mode
        /// </summary>
        public const int Mode = 5;
        /// <summary>
        /// Key for enabling or disabling binary message output
        /// </summary>
        public const int BinaryMessages = 6;
        /// <summary>
        /// Key for the reset receiver option
        /// </summary>
        public const int ResetReceiver = 7;
        /// <summary>
        /// Key for the SBAS differential configuration
        /// </summary>
        public const int SBAS = 8;
        /// <summary>
        /// Key for the NMEA Talker Identifier configuration
        /// </summary>
        public const int NmeaTalker = 9;
        /// <summary>
        /// Key for the NMEA decimal protocol precision setting
        /// </summary>
        public const int NmeaPrecision = 10;
        /// <summary>
        /// Key for starting a firmware update
        /// </summary>
        public const int FirmwareUpdate = 11;
        /// <summary>
        /// Key for the receiver battery report rate
        /// </summary>
        public const int BatteryReport = 12;
        /// <summary>
        /// Key for showing current subscriptions on the receiver
        /// </summary>
        public const int Subscription = 13;
        /// <summary>
        /// Key for showing available subscriptions that can be activated on the receiver
        /// </summary>
        public const int SubscriptionsAvailable = 14;
        /// <summary>
        /// Key for entering and activating new subscriptions
        /// </summary>
        public const int SubscriptionApplyCode = 15;
    }
}
