// Part of the plain stand-in for Android, which can't be had here: app ops, which decide whether an app may mock
// locations. The device plays one on which the developer options chose this app as the mock location app, unless
// the setting ANDROID_MOCK_LOCATION_APP (an environment variable) names another package (empty: none chosen).
using System;

namespace Android.App
{
    public sealed class AppOpsManager : Java.Lang.Object
    {
        public const string OpstrMockLocation = "android:mock_location";

        /// <summary>
        /// The environment variable that names the package chosen as the mock location app.
        /// </summary>
        public const string MockLocationAppSetting = "ANDROID_MOCK_LOCATION_APP";

        internal static readonly AppOpsManager Instance = new AppOpsManager();

        private AppOpsManager()
        {
        }

        public AppOpsManagerMode CheckOp(string op, int uid, string packageName) => UnsafeCheckOp(op, uid, packageName);

        /// <summary>
        /// Answers whether the package may do the operation; the stand-in knows one operation, mocking locations,
        /// which only the chosen mock location app may do.
        /// </summary>
        public AppOpsManagerMode UnsafeCheckOp(string op, int uid, string packageName)
        {
            var chosen = Environment.GetEnvironmentVariable(MockLocationAppSetting) ?? Application.Context.PackageName;
            return packageName == chosen ? AppOpsManagerMode.Allowed : AppOpsManagerMode.Errored;
        }
    }

    /// <summary>
    /// What app ops answer.
    /// </summary>
    public enum AppOpsManagerMode
    {
        Allowed = 0,

        /// <summary>
        /// Not allowed: the operation fails with an error.
        /// </summary>
        Errored = 2
    }
}
