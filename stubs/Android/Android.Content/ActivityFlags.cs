// Part of the plain stand-in for Android, which can't be had here: the flags an intent gives the activity it starts.
using System;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NewTask = 0x10000000,

        /// <summary>
        /// Does not start the activity when one of its type is already at the top.
        /// </summary>
        SingleTop = 0x20000000
    }
}
