// Part of the plain stand-in for Android, which can't be had here: a colour, as 0xAARRGGBB.
using System.Globalization;

namespace Android.Graphics
{
    public readonly struct Color
    {
        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            _argb = (a & 0xFF) << 24 | (r & 0xFF) << 16 | (g & 0xFF) << 8 | (b & 0xFF);
        }

        public static Color Black => new Color(0, 0, 0);

        public static Color White => new Color(255, 255, 255);

        public static Color Transparent => new Color(0);

        public byte A => (byte)(_argb >> 24);

        public byte R => (byte)(_argb >> 16);

        public byte G => (byte)(_argb >> 8);

        public byte B => (byte)_argb;

        /// <summary>
        /// Reads #RRGGBB or #AARRGGBB; throws IllegalArgumentException for anything else.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            // Only the hex forms are read here. Android's parseColor also accepts colour names
            // such as "red", which throw in this stub.
            if (colorString != null && colorString.StartsWith("#")
                && (colorString.Length == 7 || colorString.Length == 9)
                && uint.TryParse(colorString.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture,
                                 out var value))
            {
                return new Color(unchecked((int)(colorString.Length == 7 ? value | 0xFF000000 : value)));
            }

            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }

        public int ToArgb() => _argb;

        public static implicit operator int(Color color) => color._argb;
    }
}
