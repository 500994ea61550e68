// Part of the plain stand-in for Android, which can't be had here: a context's resources (strings, colours,
// drawables, the theme) and the name of the keyboard service.
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace Android.Content
{
    public partial class Context
    {
        public const string InputMethodService = "input_method";

        public virtual Resources Resources => Res.Resources.App;

        public virtual Resources.Theme Theme => Res.Resources.App.AppTheme;

        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>
        /// Gets a colour resource as 0xAARRGGBB.
        /// </summary>
        public int GetColor(int id) => Resources.GetColor(id, Theme).ToArgb();

        public Drawable GetDrawable(int id) => ResourceTable.GetDrawable(id);
    }
}
