// Part of the plain stand-in for Android, which can't be had here: calls into Java through JNI. There is no Java
// here: a look-up finds nothing (IntPtr.Zero) and a call does nothing. The app calls Location.makeComplete this
// way, which only fills a location's missing time and accuracy.
using System;

namespace Android.Runtime
{
    public static class JNIEnv
    {
        public static IntPtr FindClass(string classname) => IntPtr.Zero;

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature) => IntPtr.Zero;

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod)
        {
        }

        public static void DeleteGlobalRef(IntPtr jobject)
        {
        }
    }
}
