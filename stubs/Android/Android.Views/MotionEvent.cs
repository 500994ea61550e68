// Part of the plain stand-in for Android, which can't be had here: a touch event. A test touches a view as a user
// does with MotionEvent.Obtain and View.DispatchTouchEvent.
namespace Android.Views
{
    public sealed class MotionEvent : Java.Lang.Object
    {
        private MotionEvent(MotionEventActions action)
        {
            Action = action;
        }

        public MotionEventActions Action { get; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y,
                                         MetaKeyStates metaState)
        {
            return new MotionEvent(action);
        }
    }

    /// <summary>
    /// What a touch does.
    /// </summary>
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1
    }

    /// <summary>
    /// The modifier keys held during an event.
    /// </summary>
    public enum MetaKeyStates
    {
        None = 0
    }
}
