// Plain stand-in for the App Center SDK (Microsoft.AppCenter), an online analytics and crash
// reporting service that is not rebuilt here. Nothing is sent anywhere; events go to the debug output.
using System;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Stands in for the App Center entry point. Nothing connects to the service.
    /// </summary>
    public static class AppCenter
    {
        /// <summary>
        /// Writes the start to the debug output.
        /// </summary>
        /// <param name="appSecret">The application secret; not used.</param>
        /// <param name="services">The services to start, such as Analytics and Crashes.</param>
        public static void Start(string appSecret, params Type[] services)
        {
            System.Diagnostics.Debug.WriteLine("App Center stand-in started with " + services.Length + " service(s)");
        }

        /// <summary>
        /// Writes the user id to the debug output.
        /// </summary>
        /// <param name="userId">The user id.</param>
        public static void SetUserId(string userId)
        {
            System.Diagnostics.Debug.WriteLine("App Center stand-in user id: " + userId);
        }
    }
}
