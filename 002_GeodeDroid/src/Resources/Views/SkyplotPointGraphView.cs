using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Views.Skyplot;

namespace Geode.Droid.Resources.Views;

/// <summary>
/// One bar of the signal graph: the satellite's signal strength as a bar over its number, the number
/// on the same system and fix colour as its sky-plot marker. Rows are reused, so everything shown is
/// set again by <see cref="Update"/>.
/// </summary>
public sealed class SkyplotPointGraphView : LinearLayout
{
    private readonly ProgressBar _signalBar;
    private readonly TextView _number;
    private readonly GradientDrawable _numberBackground;

    public SkyplotPointGraphView(Context context)
        : base(context)
    {
        Orientation = Orientation.Vertical;
        LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent,
            ViewGroup.LayoutParams.MatchParent);

        // The bar reads the signal as a percentage of the strongest signal shown.
        _signalBar = new ProgressBar(context)
        {
            Max = 100
        };

        _numberBackground = new GradientDrawable();
        _number = new TextView(context)
        {
            Background = _numberBackground,
            Gravity = GravityFlags.Center
        };
        _number.SetMaxLines(1);

        AddView(_signalBar);
        AddView(_number);
    }

    public void Update(SatelliteData satellite)
    {
        // SignalStrengthDisplay is never 0, so a tracked satellite always has a visible bar.
        _signalBar.Progress = satellite.SignalStrengthDisplay;
        _number.Text = satellite.DisplayNumber;
        // A null UsedInFix counts as not in the fix, as on the sky plot.
        _numberBackground.SetColor(SkyplotPointTextView.GetBackgroundColor(satellite.SatelliteConstellation,
            satellite.UsedInFix.GetValueOrDefault()));
    }
}
