// Part of the plain stand-in for Android, which can't be had here: the attribute that declares a service in the
// manifest.
using System;
using Android.Content.PM;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the kinds of foreground service the service may be.
        /// </summary>
        public ForegroundService ForegroundServiceType { get; set; }
    }
}
