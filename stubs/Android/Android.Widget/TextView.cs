// Part of the plain stand-in for Android, which can't be had here: a view that shows text. The text, hint, style and
// input settings keep their values; setting the text raises AfterTextChanged, as Android's text watchers hear it.
// Sizes and line counts only matter to drawing, which the stand-in doesn't do.
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        private string _text = string.Empty;

        public TextView(Context context) : base(context)
        {
            Paint.TextSize = 14;
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        /// <summary>
        /// Raised after <see cref="Text"/> is set.
        /// </summary>
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        /// <summary>
        /// Gets or sets the text; as on Android, null reads back as empty.
        /// </summary>
        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? string.Empty;
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
            }
        }

        public string Hint { get; set; }

        public bool FreezesText { get; set; }

        public GravityFlags Gravity { get; set; }

        public ImeAction ImeOptions { get; set; }

        public InputTypes InputType { get; set; }

        public TextPaint Paint { get; } = new TextPaint();

        /// <summary>
        /// Gets the text size in pixels, or sets it in sp (the same on the stand-in's screen).
        /// </summary>
        public float TextSize
        {
            get => Paint.TextSize;
            set => Paint.TextSize = value * Context.Resources.DisplayMetrics.ScaledDensity;
        }

        public Typeface Typeface { get; set; } = Typeface.Default;

        /// <summary>
        /// Sets the typeface in the style; with no style (Normal) the typeface is taken as it is.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = style != TypefaceStyle.Normal ? Typeface.Create(tf, style) : tf ?? Typeface.Default;
        }

        public void SetAutoSizeTextTypeUniformWithConfiguration(int autoSizeMinTextSize, int autoSizeMaxTextSize,
                                                                int autoSizeStepGranularity, int unit)
        {
        }

        public void SetMaxLines(int maxLines)
        {
        }

        public void SetMinWidth(int minPixels)
        {
        }

        public void SetWidth(int pixels)
        {
        }

        public void SetSingleLine()
        {
        }

        public void SetSelectAllOnFocus(bool selectAllOnFocus)
        {
        }
    }

    /// <summary>
    /// A text view the user types in.
    /// </summary>
    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// A text entry with a drop-down list of suggestions from its adapter.
    /// </summary>
    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context)
        {
        }

        public BaseAdapter Adapter { get; set; }

        /// <summary>
        /// Gets or sets how many characters must be typed before the list shows.
        /// </summary>
        public int Threshold { get; set; }

        public bool IsPopupShowing { get; private set; }

        public void ShowDropDown() => IsPopupShowing = true;
    }
}
