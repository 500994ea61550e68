// Part of the plain stand-in for Android, which can't be had here: the system settings the app reads or opens.
namespace Android.Provider
{
    public static class Settings
    {
        /// <summary>
        /// The action of the intent that opens the developer options, where the mock location app is chosen.
        /// </summary>
        public const string ActionApplicationDevelopmentSettings = "android.settings.APPLICATION_DEVELOPMENT_SETTINGS";

        public static class Secure
        {
            public const string MockLocation = "mock_location";

            /// <summary>
            /// Reads a secure setting. As on Android 6 and later, where app ops decide who may mock locations,
            /// the old mock location setting reads "0"; the stand-in has no other setting (null).
            /// </summary>
            public static string GetString(Content.ContentResolver resolver, string name)
            {
                return name == MockLocation ? "0" : null;
            }
        }
    }
}
