/*
 * Shows one view-model action as a wrap-content Android button. Each tap runs the view model's
 * click command, and the button's text and visibility follow the view model's Label and IsVisible.
 * The view listens to the view model only while it is attached to a window. On each attach it
 * copies the current values, so changes made while it was detached still appear.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using Geode.Core.ViewModel;
using Microsoft.Maui.ApplicationModel;

namespace Geode.Droid.Views.Configuration;

public class ButtonConfigurationView : Button
{
    private readonly ButtonConfigurationParameterViewModel _viewModel;

    public ButtonConfigurationView(Context context, ButtonConfigurationParameterViewModel viewModel)
        : base(context)
    {
        _viewModel = viewModel;

        LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
    }

    protected override void OnAttachedToWindow()
    {
        base.OnAttachedToWindow();

        Click += OnClick;
        // Only Label and IsVisible changes are handled. Each update is posted to the main thread,
        // so the view is changed on the UI thread whichever thread raised the event.
        _viewModel.PropertyChanged += OnViewModelPropertyChanged;

        UpdateText();
        UpdateVisibility();
    }

    private void OnClick(object sender, EventArgs e)
    {
        _viewModel.ClickCommand.Execute(null);
    }

    protected override void OnDetachedFromWindow()
    {
        Click -= OnClick;
        _viewModel.PropertyChanged -= OnViewModelPropertyChanged;

        base.OnDetachedFromWindow();
    }

    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(_viewModel.Label):
                MainThread.BeginInvokeOnMainThread(UpdateText);
                break;
            case nameof(_viewModel.IsVisible):
                MainThread.BeginInvokeOnMainThread(UpdateVisibility);
                break;
        }
    }

    private void UpdateText()
    {
        Text = _viewModel.Label;
    }

    private void UpdateVisibility()
    {
        // Gone rather than Invisible, so a hidden button takes no space in its parent layout.
        Visibility = _viewModel.IsVisible ? ViewStates.Visible : ViewStates.Gone;
    }
}
