// Part of the plain stand-in for Android, which can't be had here: Java.Lang.Object, the base of every Java-side
// type. There is no JNI, so the handle is only the one a subclass was given.
using System;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Base of the Java-side types.
    /// </summary>
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        /// <summary>
        /// Gets the handle the object was created with (IntPtr.Zero for objects made from .NET).
        /// </summary>
        public IntPtr Handle { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Android.Runtime
{
    /// <summary>
    /// How a handle given to a Java-side object's constructor is owned.
    /// </summary>
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }
}
