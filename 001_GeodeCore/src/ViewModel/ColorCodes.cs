/*
 * Holds named hex colour constants and converts a hex string into red, green and blue fractions
 * between 0 and 1.
 */
using System;
using System.Globalization;

namespace Geode.Core.ViewModel
{
    public static class ColorCodes
    {
        #region Color Codes
        public const string Amber = "#FFC107";
        public const string Blue = "#0000FF";
        public const string DarkOrange = "#FF9800";
        public const string DarkOrchid = "#9932CC";
        public const string DarkSlateBlue = "#483D8B";
        public const string DarkSlateGray = "#2F4F4F";
        public const string DarkTeal = "#004D40";
        public const string DeepPurple = "#673AB7";
        public const string Green = "#4CAF50";
        public const string LightBlue = "#00c7ff";
        public const string LimeGreen = "#32CD32";
        public const string MaterialBlue = "#2196F3";
        public const string MaterialRed = "#F44336";
        public const string Orange = "#FFAC00";
        public const string OrangeRed = "#FF4500";
        public const string Red = "#FF0000";
        public const string Teal = "#009688";
        public const string Transparent = "#00FFFFFF";
        public const string Yellow = "#FFEB3B";
        #endregion

        public static (float R, float G, float B) ConvertHexToRGB(string hexString)
        {
            // Any '#' is removed and the rest is parsed as hexadecimal; a string that is not hex
            // makes int.Parse throw.
            var intValue = int.Parse(hexString.Replace("#", ""), NumberStyles.HexNumber);

            //Convert HEX to RGB
            var r = (intValue >> 16) & 0xFF;
            var g = (intValue >> 8) & 0xFF;
            var b = (intValue >> 0) & 0xFF;
            // Each byte is divided by 255. For example, DarkOrange #FF9800 gives bytes 255, 152
            // and 0, and so (1, about 0.596, 0). For an eight-digit value such as Transparent, the
            // leading byte sits above bit 23 and is dropped by the shifts and masks.
            return (r / 255f, g / 255f, b / 255f);
        }
    }

}
