/*
 * Keeps the toolbar correction-source indicator in step with MainViewModel's correction text,
 * colour and icon properties. The constructor finds the image and text inside the container, makes
 * a tap show NTRIP info and subscribes to property changes. It then applies all three values once.
 * Each update is posted to the main thread, so changes raised on other threads still reach the
 * views on the UI thread. Dispose removes only the property-changed subscription.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Utilities;
using Microsoft.Maui.ApplicationModel;

namespace Geode.Droid.ViewModels.Toolbar;

public class CorrectionSourceIconViewModel : IDisposable
{
    private readonly Context _context;
    private readonly MainViewModel _viewModel;
    private readonly LinearLayout _correctionSourceContainer;
    private readonly ImageView _correctionSourceImage;
    private readonly TextView _correctionSourceText;

    public CorrectionSourceIconViewModel(Context context, LinearLayout correctionSourceContainer, MainViewModel viewModel)
    {
        _context = context;
        _correctionSourceContainer = correctionSourceContainer;
        _viewModel = viewModel;

        // Assumes the container layout holds both child views; if either id is missing, the cast
        // gives a null view.
        _correctionSourceImage = (ImageView)_correctionSourceContainer.FindViewById(Resource.Id.correctionSourceImage)!;
        _correctionSourceText = (TextView)_correctionSourceContainer.FindViewById(Resource.Id.correctionSourceText)!;

        _correctionSourceContainer.Click += (s, e) =>
        {
            _viewModel.ShowNtripInfo();
        };

        _viewModel.PropertyChanged += OnViewModelPropertyChanged;

        UpdateText();
        UpdateIcon();
        UpdateColor();
    }

    public void Dispose()
    {
        _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
    }

    private void OnViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (sender is MainViewModel)
        {
            // Each indicator property refreshes only its own part of the view; other property
            // names are ignored.
            switch (e.PropertyName)
            {
                case nameof(MainViewModel.CorrectionIndicatorText):
                    UpdateText();
                    break;
                case nameof(MainViewModel.CorrectionIndicatorColor):
                    UpdateColor();
                    break;
                case nameof(MainViewModel.CorrectionIndicatorIcon):
                    UpdateIcon();
                    break;
            }
        }
    }

    private void UpdateColor()
    {
        // The colour string goes through Color.ParseColor, which throws for text it cannot parse,
        // and tints the image with SrcAtop.
        MainThread.BeginInvokeOnMainThread(new Action(() =>
        {
            _correctionSourceImage.SetColorFilter(
                Android.Graphics.Color.ParseColor(_viewModel.CorrectionIndicatorColor),
                Android.Graphics.PorterDuff.Mode.SrcAtop);
        }));
    }

    private void UpdateIcon()
    {
        MainThread.BeginInvokeOnMainThread(new Action(() =>
        {
            // The None icon hides the whole container, text included, while keeping its layout
            // space; any other icon shows the container and maps the icon to a drawable resource.
            if (_viewModel.CorrectionIndicatorIcon == GeodeIcon.None)
            {
                _correctionSourceContainer.Visibility = ViewStates.Invisible;
            }
            else
            {
                _correctionSourceContainer.Visibility = ViewStates.Visible;
                _correctionSourceImage.SetImageResource(
                    GeodeIconConverter.ToResourceId(_viewModel.CorrectionIndicatorIcon));
            }
        }));
    }

    private void UpdateText()
    {
        MainThread.BeginInvokeOnMainThread(new Action(() =>
        {
            _correctionSourceText.Text = _viewModel.CorrectionIndicatorText;
        }));
    }
}
