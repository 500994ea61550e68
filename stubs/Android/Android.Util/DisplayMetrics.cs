// Part of the plain stand-in for Android, which can't be had here: a screen's metrics.
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Gets or sets the pixels per dp.
        /// </summary>
        public float Density { get; set; }

        /// <summary>
        /// Gets or sets the pixels per sp (dp times the user's font scale).
        /// </summary>
        public float ScaledDensity { get; set; }
    }
}
