// Part of the plain stand-in for Android, which can't be had here: the kinds of foreground service.
using System;

namespace Android.Content.PM
{
    [Flags]
    public enum ForegroundService
    {
        TypeConnectedDevice = 0x10
    }
}
