/*
 * Lays out a group of check boxes, one per view model, in a flexbox row that wraps onto new lines.
 * Every box gets the same width, so the boxes line up in columns across the wrapped lines. The
 * width is the widest display name, measured with a box's paint, plus the room taken by the box
 * graphic. A transparent divider puts a fixed gap between items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Flexbox;
using Android.Graphics.Drawables;
using Android.Views;
using Geode.Core.ViewModel;
using Geode.Droid.Utilities;

namespace Geode.Droid.Views.Configuration;

public sealed class CheckBoxConfigurationContainerView : FlexboxLayout
{
    private const int CheckBoxSizeDp = 32;
    private const int HorizontalSpacingDp = 16;

    public CheckBoxConfigurationContainerView(Context context, IEnumerable<CheckBoxParameterViewModel> viewModels)
        : base(context)
    {
        LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        FlexDirection = FlexDirection.Row;
        FlexWrap = FlexWrap.Wrap;
        JustifyContent = JustifyContent.FlexStart;
        AlignItems = AlignItems.FlexStart;
        AlignContent = AlignContent.FlexStart;

        SetDivider();

        // Select is lazy: each enumeration of checkBoxes, here the measuring pass and the adding
        // loop, builds its own CheckBoxConfigurationView instances.
        var checkBoxes = viewModels.Select(viewModel => new CheckBoxConfigurationView(Context, viewModel));

        // Example: if the widest name measures 118.3 px and 32 dp is 64 px at density 2, then
        // every box is 119 + 64 = 183 px wide.
        var checkBoxWidth = GetMaxTextWidth(checkBoxes) + PixelConverter.DpToPx(CheckBoxSizeDp, Context);

        foreach (var checkBox in checkBoxes)
        {
            checkBox.SetWidth(checkBoxWidth);
            AddView(checkBox);
        }
    }

    /// <summary>
    /// Returns 0 for an empty sequence. Each measured width is rounded up with Ceiling so that no
    /// label is cut short by a fraction of a pixel.
    /// </summary>
    private int GetMaxTextWidth(IEnumerable<CheckBoxConfigurationView> checkBoxViews)
    {
        var maxWidth = 0;
        foreach (var checkBoxView in checkBoxViews)
        {
            var textWidth = checkBoxView.Paint.MeasureText(checkBoxView.ViewModel.DisplayName);
            if (maxWidth < textWidth)
            {
                maxWidth = (int)Math.Ceiling(textWidth);
            }
        }

        return maxWidth;
    }

    /// <summary>
    /// The divider is an invisible 16 dp square. Showing it only in the middle of the vertical
    /// divider slots spaces adjacent items apart without adding a gap before the first item or
    /// after the last.
    /// </summary>
    private void SetDivider()
    {
        var divider = new ShapeDrawable();
        divider.Paint.Color = Android.Graphics.Color.Transparent;
        var dimen = PixelConverter.DpToPx(HorizontalSpacingDp, Context);
        divider.SetIntrinsicHeight(dimen);
        divider.SetIntrinsicWidth(dimen);

        ShowDividerVertical = ShowDividers.Middle;
        DividerDrawableVertical = divider;
    }
}
