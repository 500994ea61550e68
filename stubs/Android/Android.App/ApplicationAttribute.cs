// Part of the plain stand-in for Android, which can't be had here: the attribute that declares the app's
// Application class in the manifest.
using System;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }
}
