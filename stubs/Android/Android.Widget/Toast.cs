// Part of the plain stand-in for Android, which can't be had here: a short message shown over the app. There is no
// screen, so a shown toast's text goes to Toast.Shown, the stand-in's record of what the screen showed.
using System.Collections.Generic;
using Android.Content;

namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        private static readonly List<string> ShownTexts = new List<string>();

        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Gets the texts of the toasts shown so far, oldest first.
        /// </summary>
        public static IReadOnlyList<string> Shown
        {
            get
            {
                lock (ShownTexts)
                {
                    return ShownTexts.ToArray();
                }
            }
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            lock (ShownTexts)
            {
                ShownTexts.Add(_text);
            }
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }
}
