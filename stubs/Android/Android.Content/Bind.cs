// Part of the plain stand-in for Android, which can't be had here: the flags of Context.BindService.
using System;

namespace Android.Content
{
    [Flags]
    public enum Bind
    {
        /// <summary>
        /// Creates the service if it is not running, and keeps it while the binding lasts.
        /// </summary>
        AutoCreate = 1
    }
}
