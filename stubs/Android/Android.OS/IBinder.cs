// Part of the plain stand-in for Android, which can't be had here: a remote object's interface (a bound service's
// binder, a window's token).
namespace Android.OS
{
    public interface IBinder
    {
    }
}
