#nullable enable
using System;
using Android.Locations;
using Android.OS;
using Android.Runtime;

namespace Geode.Droid.ViewModels
{
    /// <summary>
    /// This class is used to mimic mock locations.
    /// </summary>
    public class MockLocation
        : Location
    {

        /// <summary>
        /// Instantiates a new instance of this class with the specified parameters.
        /// </summary>
        /// <param name="provider">
        /// Name of the location provider associated with this location.
        /// </param>
        public MockLocation(string? provider)
            : base(provider)
        {

        }


        /// <summary>
        /// Sets this location as complete.  http://developer.android.com/reference/android/location/Location.html#makeComplete()
        /// </summary>
        public void MakeComplete()
        {
            // makeComplete is looked up by name and by the JNI signature "()V", meaning no
            // arguments and a void return. Below JellyBean the method does nothing.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
            {
                IntPtr locationClass = JNIEnv.FindClass("android/location/Location");
                IntPtr makeCompleteMethodId = JNIEnv.GetMethodID(locationClass, "makeComplete", "()V");
                // The call goes to this object's underlying Java Location through its Handle, so
                // it acts on this instance.
                JNIEnv.CallVoidMethod(Handle, makeCompleteMethodId);
                JNIEnv.DeleteGlobalRef(locationClass);
            }
        }
    }
}
