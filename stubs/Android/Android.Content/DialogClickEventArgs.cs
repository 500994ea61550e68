// Part of the plain stand-in for Android, which can't be had here: a click on a dialog's button, and which buttons
// a dialog has.
using System;

namespace Android.Content
{
    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        /// <summary>
        /// Gets the button clicked, a <see cref="DialogButtonType"/> value.
        /// </summary>
        public int Which { get; }
    }

    /// <summary>
    /// The buttons of an alert dialog, as AlertDialog.GetButton takes them.
    /// </summary>
    public enum DialogButtonType
    {
        Neutral = -3,
        Negative = -2,
        Positive = -1
    }
}
