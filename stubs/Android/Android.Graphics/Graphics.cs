// Part of the plain stand-in for Android, which can't be had here: the drawing values the project sets (paint
// colour, typefaces, colour filter modes). Nothing is drawn; the values are kept.
namespace Android.Graphics
{
    /// <summary>
    /// How a shape or text is drawn.
    /// </summary>
    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; } = Color.Black;
    }

    /// <summary>
    /// Ways of combining a colour with what is drawn.
    /// </summary>
    public sealed class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcAtop = 9
        }
    }

    /// <summary>
    /// A rectangle.
    /// </summary>
    public sealed class Rect : Java.Lang.Object
    {
    }

    /// <summary>
    /// A font family in a style.
    /// </summary>
    public sealed class Typeface : Java.Lang.Object
    {
        private Typeface(TypefaceStyle style)
        {
            Style = style;
        }

        public static Typeface Default { get; } = new Typeface(TypefaceStyle.Normal);

        public TypefaceStyle Style { get; }

        /// <summary>
        /// The family (the default one for null) in the style.
        /// </summary>
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(style);
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1
    }
}
