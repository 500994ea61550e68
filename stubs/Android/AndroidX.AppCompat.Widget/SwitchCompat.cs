// Part of the plain stand-in for Android, which can't be had here: AppCompat's on/off switch.
using Android.Content;
using Android.Widget;

namespace AndroidX.AppCompat.Widget
{
    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context)
        {
        }
    }
}
