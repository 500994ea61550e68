// Plain stand-in for the App Center SDK (Microsoft.AppCenter), an online analytics and crash
// reporting service that is not rebuilt here. Nothing is sent anywhere; events go to the debug output.
namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// Stands in for App Center crash reporting; it is only named as a service to start.
    /// </summary>
    public static class Crashes
    {
    }
}
