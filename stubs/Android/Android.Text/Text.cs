// Part of the plain stand-in for Android, which can't be had here: text input kinds, text-change events and the
// paint that measures text.
using System;
using Android.Graphics;

namespace Android.Text
{
    /// <summary>
    /// The kind of text an entry takes (a class, with variations and flags), which picks the keyboard.
    /// </summary>
    [Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        ClassNumber = 0x2,
        ClassPhone = 0x3,
        TextVariationUri = 0x10,
        TextVariationEmailAddress = 0x20,
        TextVariationPassword = 0x80,
        NumberFlagDecimal = 0x2000
    }

    /// <summary>
    /// Raised after a text view's text changed.
    /// </summary>
    public class AfterTextChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The paint of a text view's text.
    /// </summary>
    public class TextPaint : Paint
    {
        /// <summary>
        /// Gets or sets the text size in pixels.
        /// </summary>
        public float TextSize { get; set; }

        /// <summary>
        /// Gets the width of the text in pixels. Without fonts this is a plain estimate: half the text size for
        /// each character.
        /// </summary>
        public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.5f;
    }
}
