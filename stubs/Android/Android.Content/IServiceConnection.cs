// Part of the plain stand-in for Android, which can't be had here: what a client of a bound service is told.
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// Hears, on the main thread, when a bound service's binder is handed over or its process is lost.
    /// </summary>
    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);

        void OnServiceDisconnected(ComponentName name);
    }
}
