// Part of the plain stand-in for Android, which can't be had here: how accurate a sensor or location provider is.
namespace Android.Hardware
{
    public enum SensorStatus
    {
        AccuracyLow = 1
    }
}
