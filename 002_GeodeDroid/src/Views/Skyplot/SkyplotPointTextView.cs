/*
 * Draws one satellite as a small round badge with its display number in the centre. The badge is a
 * GradientDrawable background. Its fill depends on the constellation and on whether the satellite
 * is used in the fix. Its stroke colour and width depend on the constellation and on whether the
 * satellite is a correction source. The constructor fixes the size, padding and text, and
 * UpdateSatellite recolours an existing badge so it can be reused as satellite data changes. A
 * caller places the badge by its centre with SetCenterPosition.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Utilities;

namespace Geode.Droid.Views.Skyplot;

public sealed class SkyplotPointTextView : TextView
{
    private readonly GradientDrawable _backgroundPointCircle;

    public SkyplotPointTextView(Context context, SatelliteData satellite)
        : base(context)
    {
        // Outer circle
        Background = _backgroundPointCircle = CreatePointCircle(context);

        // Size
        var targetSize = GetSize(satellite, context);
        LayoutParameters = new ViewGroup.LayoutParams(targetSize, targetSize);

        var strokeSize = GetStrokeSize(satellite, context);
        // Padding equal to the stroke width keeps the number inside the ring: 3 dp for corrections
        // and 1 dp otherwise.
        SetPadding(strokeSize, strokeSize, strokeSize, strokeSize);

        // Inner text
        Text = satellite.DisplayNumber;
        SetTextSize();
        SetMaxLines(1);

        FreezesText = true;
        TextAlignment = TextAlignment.Center;
        SetTypeface(Typeface, TypefaceStyle.Bold);
        Gravity = GravityFlags.Center;

        UpdateSatellite(satellite);
    }

    /// <summary>
    /// A flag that callers can set and read. Nothing in this class acts on it.
    /// </summary>
    public bool FlaggedForRemoval { get; set; }

    private GradientDrawable CreatePointCircle(Context context)
    {
        var circle = new GradientDrawable();
        circle.SetShape(ShapeType.Oval);
        var sizePx = PixelConverter.DpToPx(18, context);
        // This 18 dp size is only the drawable's intrinsic size. As a background, it is stretched
        // to the view's own bounds.
        circle.SetSize(sizePx, sizePx);
        return circle;
    }

    public static Color GetBackgroundColor(SatelliteConstellation constellation, bool usedInFix)
    {
        // A satellite not used in the fix gets the neutral fill whatever its constellation, so the
        // fill colour shows fix usage first.
        if (!usedInFix)
        {
            return Color.White;
        }

        switch (constellation)
        {
            case SatelliteConstellation.Gps:
                return Color.ParseColor("#4CAF50");

            case SatelliteConstellation.Sbas:
                return Color.ParseColor("#FEC107");

            case SatelliteConstellation.Glonass:
                return Color.ParseColor("#4FC3F7");

            case SatelliteConstellation.Qzss:
                return Color.ParseColor("#F76969");

            case SatelliteConstellation.Beidou:
                return Color.ParseColor("#9661CC");

            case SatelliteConstellation.Galileo:
                return Color.ParseColor("#C69065");

            default:
                // An unknown constellation gets a transparent fill, leaving only the stroke ring
                // visible.
                return Color.Transparent;
        }
    }

    private static int GetSize(SatelliteData satellite, Context context)
    {
        var dpSize = satellite.IsCorrection() ? 24 : 20;
        return PixelConverter.DpToPx(dpSize, context);
    }

    public static Color GetStrokeColor(SatelliteData satellite)
    {
        if (satellite.IsCorrection())
        {
            // A correction satellite's stroke colour ignores its constellation. The constellation
            // still shows through the fill.
            return Color.ParseColor("#0000FF");
        }

        switch (satellite.SatelliteConstellation)
        {
            case SatelliteConstellation.Gps:
                return Color.ParseColor("#45864B");

            case SatelliteConstellation.Sbas:
                return Color.ParseColor("#FC971F");

            case SatelliteConstellation.Glonass:
                return Color.ParseColor("#3AA2DA");

            case SatelliteConstellation.Qzss:
                return Color.ParseColor("#D65353");

            case SatelliteConstellation.Beidou:
                return Color.ParseColor("#8C47d1");

            case SatelliteConstellation.Galileo:
                return Color.ParseColor("#B97C4C");

            default:
                // An unknown constellation gets a black stroke.
                return Color.Black;
        }
    }

    private static int GetStrokeSize(SatelliteData satellite, Context context)
    {
        var dpSize = satellite.IsCorrection() ? 3 : 1;
        return PixelConverter.DpToPx(dpSize, context);
    }

    public void SetCenterPosition(float x, float y)
    {
        // The offset is always 10 dp, half the 20 dp standard size. Example: at density 2,
        // halfSize is 20 px, so a centre of (100, 60) puts the view's top-left corner at (80, 40).
        var halfSize = PixelConverter.DpToPx(10, Context);
        SetX(x - halfSize);
        SetY(y - halfSize);
    }

    private void SetTextSize()
    {
        if (Build.VERSION.SdkInt >=
            BuildVersionCodes.O) // https://developer.android.com/guide/topics/ui/look-and-feel/autosizing-textview
        {
            // On Android O and later, the text shrinks to fit the badge, from 12 down to 6 in
            // steps of 1.
            SetAutoSizeTextTypeUniformWithConfiguration(6, 12, 1, 2);
        }
        else
        {
            // Before Android O, the size is chosen by text length instead: "7" or "12" gives 12,
            // "123" gives 8, and four or more characters give 6.
            if (Text == null || Text.Length <= 2)
            {
                TextSize = 12;
            }
            else if (Text.Length == 3)
            {
                TextSize = 8;
            }
            else
            {
                TextSize = 6;
            }
        }
    }

    /// <summary>
    /// Only the stroke and fill change here. Size, padding and text stay as set in the constructor.
    /// A null UsedInFix counts as not used in the fix.
    /// </summary>
    public void UpdateSatellite(SatelliteData satellite)
    {
        _backgroundPointCircle.SetStroke(GetStrokeSize(satellite, Context), GetStrokeColor(satellite));
        _backgroundPointCircle.SetColor(GetBackgroundColor(satellite.SatelliteConstellation,
            satellite.UsedInFix.GetValueOrDefault()));
    }
}
