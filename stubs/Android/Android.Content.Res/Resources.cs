// Part of the plain stand-in for Android, which can't be had here: the app's resources, read from its Resources
// folder (see ResourceTable), and the screen's metrics: a plain screen of density 1, so a dp is a pixel.
using Android.Graphics;
using Android.Util;

namespace Android.Content.Res
{
    public sealed class Resources : Java.Lang.Object
    {
        private Resources()
        {
        }

        /// <summary>
        /// Gets the app's resources, which every context shares.
        /// </summary>
        internal static Resources App { get; } = new Resources();

        /// <summary>
        /// Gets the app's theme, which every context shares.
        /// </summary>
        internal Theme AppTheme { get; } = new Theme();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { Density = 1, ScaledDensity = 1 };

        public string GetString(int id) => ResourceTable.GetString(id);

        /// <summary>
        /// Gets a colour resource (values/, &lt;color&gt;).
        /// </summary>
        public Color GetColor(int id, Theme theme) => ResourceTable.GetColor(id);

        /// <summary>
        /// A set of style values; the stand-in draws nothing, so it holds none.
        /// </summary>
        public sealed class Theme : Java.Lang.Object
        {
            internal Theme()
            {
            }
        }

        /// <summary>
        /// Thrown for an id or name that names no resource.
        /// </summary>
        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string name) : base(name)
            {
            }
        }
    }
}
