// Part of the plain stand-in for Android, which can't be had here: AppCompat's activity, which the app's activities
// derive from; with no drawing, a fragment activity.
using AndroidX.Fragment.App;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : FragmentActivity
    {
    }
}
