// Part of the plain stand-in for Android, which can't be had here: the keyboard service and the keyboard's action
// key. There is no on-screen keyboard to show or hide.
namespace Android.Views.InputMethods
{
    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();

        private InputMethodManager()
        {
        }

        /// <summary>
        /// Hides the keyboard of the window; there is none, so this returns false.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }

    public enum HideSoftInputFlags
    {
        None = 0
    }

    /// <summary>
    /// What the keyboard's action key of a text entry does.
    /// </summary>
    public enum ImeAction
    {
        Next = 5,
        Done = 6
    }
}
