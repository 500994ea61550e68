/*
 * Provides a text field with a drop-down of suggestions from a combo-box view model. The field is
 * a Material outlined TextInputLayout that wraps an AutoCompleteTextView. The view model's value
 * reaches the text through a one-way binding, and each edit of the text is written back from the
 * after-text-changed handler. The suggestion list is rebuilt as a new ArrayAdapter on every attach
 * and whenever SelectableItems changes. The drop-down opens on focus or touch when it has items.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views.InputMethods;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using Geode.Core.ViewModel;
using Geode.Droid.Utilities;
using Microsoft.Maui.ApplicationModel;
using Google.Android.Material.TextField;

namespace Geode.Droid.Views.Configuration;

public sealed class ComboBoxConfigurationView : TextInputLayout
{
    private readonly ComboBoxParameterViewModel _viewModel;
    private readonly List<Binding> _bindings = new();
    
    public ComboBoxConfigurationView(Context context, ComboBoxParameterViewModel viewModel)
                : base(context)
    {
        _viewModel = viewModel;
        // Done as the IME action ends editing instead of moving focus on, and ClassText gives a
        // plain text keyboard.
        AutoCompleteTextView = new AutoCompleteTextView(context)
        {
            Threshold = 0,
            InputType = InputTypes.ClassText,
            ImeOptions = ImeAction.Done,
        };
        AddView(AutoCompleteTextView);
        BoxBackgroundMode = TextInputLayout.BoxBackgroundOutline;
        // The dropdown end icon gives the user an arrow that toggles the suggestion list.
        EndIconMode = TextInputLayout.EndIconDropdownMenu;
    }
    
    public AutoCompleteTextView AutoCompleteTextView { get; }
    
    private void OnAfterTextChanged(object sender, AfterTextChangedEventArgs e)
    {
        // An empty field over an empty original keeps the original, as StringConfigurationView
        // does: a null value, shown as empty text, is not written back as a change.
        _viewModel.Value = string.IsNullOrEmpty(AutoCompleteTextView.Text) && string.IsNullOrEmpty(_viewModel.Original)
            ? _viewModel.Original
            : AutoCompleteTextView.Text;
    }

    protected override void OnAttachedToWindow()
    {
        base.OnAttachedToWindow();

        // The hint is taken from DisplayName only when the view is attached, so a name change made
        // later is not shown.
        Hint = _viewModel.DisplayName;
        UpdateSelectableItems();
        
        _bindings.Add(this.SetBinding(() => _viewModel.Value, () => AutoCompleteTextView.Text, BindingMode.OneWay));

        // The handler is subscribed after the binding is made, so the text set while the binding
        // is created is not written back as an edit. Later binding updates do pass through the
        // handler and write the same value back.
        AutoCompleteTextView.AfterTextChanged += OnAfterTextChanged;
        _viewModel.PropertyChanged += OnViewModelPropertyChanged;
    }

    protected override void OnDetachedFromWindow()
    {
        AutoCompleteTextView.AfterTextChanged -= OnAfterTextChanged;
        _viewModel.PropertyChanged -= OnViewModelPropertyChanged;

        _bindings.DetachAll();
        base.OnDetachedFromWindow();
    }
    
    protected override void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect)
    {
        base.OnFocusChanged(gainFocus, direction, previouslyFocusedRect);

        // Opening the list is skipped when it is already showing or empty, so a focus change does
        // not reopen an open popup or show an empty one.
        if (gainFocus && !AutoCompleteTextView.IsPopupShowing && _viewModel.SelectableItems.Count > 0)
        {
            AutoCompleteTextView.ShowDropDown();
        }
    }

    public override bool OnTouchEvent(MotionEvent e)
    {
        // Every touch, including moves and releases, reaches this check. The popup-showing test
        // stops repeated ShowDropDown calls during one gesture. The base handler still receives
        // the event.
        if (!AutoCompleteTextView.IsPopupShowing && _viewModel.SelectableItems.Count > 0)
        {
            AutoCompleteTextView.ShowDropDown();
        }

        return base.OnTouchEvent(e);
    }
    
    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only SelectableItems changes matter here. Value changes reach the text through the
        // binding instead.
        if (sender is ComboBoxParameterViewModel)
        {
            switch (e.PropertyName)
            {
                case nameof(_viewModel.SelectableItems):
                    UpdateSelectableItems();
                    break;
            }
        }
    }
    
    private void UpdateSelectableItems()
    {
        // Posted to the main thread because the adapter is swapped on the AutoCompleteTextView.
        // The cast requires SelectableItems to implement the non-generic IList, and the adapter is
        // given that list, not a copy of it.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            var adapter = new ArrayAdapter(Context,
                global::Android.Resource.Layout.SimpleDropDownItem1Line,
                (System.Collections.IList)_viewModel.SelectableItems);
            AutoCompleteTextView.Adapter = adapter;
        });
    }
}
