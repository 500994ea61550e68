// Part of the plain stand-in for Android, which can't be had here: the binder a bound service hands its clients
// (and a window's token).
namespace Android.OS
{
    /// <summary>
    /// What a bound service hands its clients; in one process, the object itself.
    /// </summary>
    public interface IBinder
    {
    }

    /// <summary>
    /// A binder a service makes for its clients in the same process.
    /// </summary>
    public class Binder : Java.Lang.Object, IBinder
    {
    }
}
