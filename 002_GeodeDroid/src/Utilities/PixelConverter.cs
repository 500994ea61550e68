using Android.Content;

namespace Geode.Droid.Utilities
{
    public static class PixelConverter
    {
        /// <summary>
        ///  Converts device independent pixels to actual pixels
        /// </summary>
        public static int DpToPx(float dp, Context context)
        {
            // The cast truncates: 10.5 dp at density 1.5 gives 15.75, which becomes 15 px.
            return (int)(dp * context.Resources!.DisplayMetrics!.Density);
        }

        /// <summary>
        ///  Converts actual pixels to device independent pixels
        /// </summary>
        public static float PxToDp(int px, Context context)
        {
            return px / context.Resources!.DisplayMetrics!.Density;
        }
        
        /// <summary>
        ///  Converts actual pixels to scale-independent pixels
        /// </summary>
        public static float PxToSp(int px, Context context)
        {
            // ScaledDensity includes the user's font-size setting, so the sp results change with
            // that setting, while the dp results do not.
            return px / context.Resources!.DisplayMetrics!.ScaledDensity;
        }

        /// <summary>
        ///  Converts scale-independent pixels to actual pixels
        /// </summary>
        public static int SpToPx(float sp, Context context)
        {
            return (int)(sp * context.Resources!.DisplayMetrics!.ScaledDensity);
        }
    }
}
