/*
 * Binds one check box to its view model. The checked state, label and enabled state flow from the
 * view model to the view through one-way bindings. A user's tap writes the new checked state back.
 * The bindings and the click listener exist only while the view is attached to a window.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using Geode.Core.ViewModel;
using Geode.Droid.Utilities;

namespace Geode.Droid.Views.Configuration;

public sealed class CheckBoxConfigurationView : CheckBox, View.IOnClickListener
{
    private readonly List<Binding> _bindings = new();

    public CheckBoxConfigurationView(Context context, CheckBoxParameterViewModel viewModel) : base(context)
    {
        ViewModel = viewModel;
        LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent,
            ViewGroup.LayoutParams.WrapContent);
        // One line only, because the container sizes boxes from a single-line text measurement.
        this.SetSingleLine();
    }

    public CheckBoxParameterViewModel ViewModel { get; }

    protected override void OnAttachedToWindow()
    {
        base.OnAttachedToWindow();
        _bindings.Add(this.SetBinding(() => ViewModel.IsChecked, () => Checked, BindingMode.OneWay));
        _bindings.Add(this.SetBinding(() => ViewModel.DisplayName, () => Text, BindingMode.OneWay));
        _bindings.Add(this.SetBinding(() => ViewModel.IsEditable, () => Enabled, BindingMode.OneWay));
        SetOnClickListener(this);
    }

    /// <summary>
    /// The check box toggles Checked before the click listener runs, so this writes the
    /// already-toggled state. The one-way binding then echoes that same value back to the view.
    /// </summary>
    public void OnClick(View v)
    {
        ViewModel.IsChecked = Checked;
    }

    protected override void OnDetachedFromWindow()
    {
        _bindings.DetachAll();
        SetOnClickListener(null);
        base.OnDetachedFromWindow();
    }
}
