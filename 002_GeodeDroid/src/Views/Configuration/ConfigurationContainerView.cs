/*
 * Builds the card for one receiver configuration. It has a title, an undo button, a "More..."
 * toggle for a description table, and one child view per parameter, chosen by the parameter view
 * model's type. The layout is inflated and filled once in the constructor. The title's change
 * marker, the undo button, the card's fade and its visibility then follow the view model's
 * IsEnabled, IsVisible and HasChanges, but only while the card is attached. Each of these four
 * states is applied once at the end of inflation, so the card starts out matching the view model
 * before any change event arrives.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.CardView.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Utilities;
using System;
using System.ComponentModel;

namespace Geode.Droid.Views.Configuration;

public sealed class ConfigurationContainerView : CardView, View.IOnClickListener
{
    private readonly ReceiverConfigurationViewModel _viewModel;
    private TextView _title;
    private ImageButton _undoButton;
    private const float DisabledAlpha = 0.5f;
    private const float EnabledAlpha = 1.0f;

    public ConfigurationContainerView(Context context, ReceiverConfigurationViewModel viewModel)
        : base(context)
    {
        _viewModel = viewModel;

        // A 9 dp bottom margin spaces stacked cards apart. Compat padding reserves room for the 1
        // dp elevation shadow.
        LayoutParameters = new MarginLayoutParams(ViewGroup.LayoutParams.MatchParent,
            ViewGroup.LayoutParams.WrapContent)
        { BottomMargin = PixelConverter.DpToPx(9, context) };

        Clickable = false;
        Radius = PixelConverter.DpToPx(2, context);
        Elevation = PixelConverter.DpToPx(1, context);
        UseCompatPadding = true;

        InflateView(context);
    }

    public override bool DispatchTouchEvent(MotionEvent e)
    {
        // When the view model is disabled, the card reports every touch as handled without
        // dispatching it. Child views then never see taps, and the lowered alpha is the only
        // visible sign.
        return !_viewModel.IsEnabled || base.DispatchTouchEvent(e);
    }

    /// <summary>
    /// Gives Next as the IME action to each string entry that is directly followed by another
    /// string entry in the list, so the keyboard moves between them. Example: for [String A, String
    /// B, Numeric C, String D], only A gets Next. B and D keep their own IME action, because
    /// neither is followed by a string entry.
    /// </summary>
    private void EnableKeyboardNavigationForAdjacentEntries(IEnumerable<View> views)
    {
        View prevView = null;

        foreach (var view in views)
        {
            if (view is StringConfigurationView)
            {
                if (prevView is StringConfigurationView prevStringView)
                {
                    prevStringView.InnerEntry.ImeOptions = ImeAction.Next;
                }
            }

            prevView = view;
        }
    }

    private void InflateView(Context context)
    {
        // Inflate attaches the layout to this card, so the FindViewById calls below search the
        // inflated children.
        Inflate(context, Resource.Layout.configContainer, this);

        _title = FindViewById<TextView>(Resource.Id.displayName);
        _title.Text = _viewModel.DisplayName;

        var configContent = FindViewById<LinearLayout>(Resource.Id.configContainerContent);
        SetConfigCardContent(configContent, _viewModel);

        var more = FindViewById<TextView>(Resource.Id.more);
        more.Visibility = _viewModel.HasDescription ? ViewStates.Visible : ViewStates.Gone;
        more.SetOnClickListener(this);

        _undoButton = FindViewById<ImageButton>(Resource.Id.undoButton);
        // A lambda is used here, so the handler cannot be removed later. It lives as long as the
        // button does.
        _undoButton.Click += (object sender, EventArgs args) => _viewModel.UndoCommand.Execute(null);

        var descriptionTable = FindViewById<TableLayout>(Resource.Id.descriptionTable);
        SetDescriptionTable(descriptionTable, _viewModel);

        UpdateEnabled();
        UpdateIsVisible();
        UpdateUndoButton();
        UpdateTitleStyle();
    }

    protected override void OnAttachedToWindow()
    {
        base.OnAttachedToWindow();

        // Property changes are handled only between attach and detach. A change raised while the
        // card is detached is not applied later.
        _viewModel.PropertyChanged += OnViewModelPropertyChanged;
    }

    public void OnClick(View v)
    {
        // Only the "More..." link is registered with this listener. The id check guards against
        // other views.
        if (v.Id == Resource.Id.more) // "More..."
        {
            // The table is looked up through the link's parent, so it must be a sibling of the
            // link in the inflated layout. Each click flips it between Visible and Gone.
            var descriptionTable = ((ViewGroup)v.Parent).FindViewById<TableLayout>(Resource.Id.descriptionTable);
            descriptionTable.Visibility = descriptionTable.Visibility == ViewStates.Visible ? ViewStates.Gone : ViewStates.Visible;
        }
    }

    protected override void OnDetachedFromWindow()
    {
        _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
        base.OnDetachedFromWindow();
    }

    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (sender is ReceiverConfigurationViewModel)
        {
            switch (e.PropertyName)
            {
                case nameof(ReceiverConfigurationViewModel.IsEnabled):
                    UpdateEnabled();
                    break;
                case nameof(ReceiverConfigurationViewModel.IsVisible):
                    UpdateIsVisible();
                    break;
                // Undo and the title marker share this one trigger, so they always appear and
                // disappear together.
                case nameof(ReceiverConfigurationViewModel.HasChanges):
                    UpdateUndoButton();
                    UpdateTitleStyle();
                    break;
            }
        }
    }

    private void SetConfigCardContent(LinearLayout configContent, ReceiverConfigurationViewModel viewModel)
    {
        // All returns true for an empty parameter list, so a card with no parameters also takes
        // this branch and gets an empty check-box container.
        if (viewModel.Parameters.All(parameter => parameter is CheckBoxParameterViewModel))
        {
            // all CheckBoxes (useful for switch options)
            var checkBoxes = viewModel.Parameters.OfType<CheckBoxParameterViewModel>();
            configContent.AddView(new CheckBoxConfigurationContainerView(configContent.Context, checkBoxes));   
        }
        else
        {
            var views = new List<View>();
            foreach (var parameter in viewModel.Parameters)
            {
                View view = null;
                
                // Cases are tried in order and the first match wins. A view model that matches
                // more than one type gets the view of the earlier case, so the order of these
                // cases matters.
                switch (parameter)
                {
                    case ToggleButtonConfigurationParameterViewModel vm:
                        view = new ToggleButtonConfigurationView(configContent.Context, vm);
                        break;
                    case ButtonConfigurationParameterViewModel vm:
                        view = new ButtonConfigurationView(configContent.Context, vm);
                        break;
                    case CheckBoxParameterViewModel vm:
                        view = new CheckBoxConfigurationView(configContent.Context, vm);
                        break;
                    case ComboBoxParameterViewModel vm:
                        view = new ComboBoxConfigurationView(configContent.Context, vm);
                        break;
                    case DisplayTextParameterViewModel vm:
                        view = new DisplayTextConfigurationView(configContent.Context, vm);
                        break;
                    case NumericParameterViewModel vm:
                        view = new NumericConfigurationView(configContent.Context, vm);
                        break;
                    case PickListConfigurationViewModel vm:
                        view = new PickListConfigurationView(configContent.Context, vm);
                        break;
                    case StringParameterViewModel vm:
                        view = new StringConfigurationView(configContent.Context, vm);
                        break;
                    // Progress parameters are given no view and are left out of the list. They
                    // therefore play no part in the keyboard-navigation pairing either.
                    case ProgressConfigurationParameterViewModel:
                        // skip
                        break;
                    default:
                        // Any parameter type not listed here throws while the card is being built,
                        // so a new parameter view model needs its own case.
                        throw new ArgumentOutOfRangeException(nameof(parameter));
                }

                if (view is not null)
                {
                    views.Add(view);
                }
            }
            
            // IME options are set before the views are added to the layout, on the same order in
            // which they will appear.
            EnableKeyboardNavigationForAdjacentEntries(views);
            
            foreach (var view in views)
            {
                configContent.AddView(view);
            }
        }
    }

    private void SetDescriptionTable(TableLayout descriptionTable, ReceiverConfigurationViewModel viewModel)
    {
        var defaultText = descriptionTable.FindViewById<TextView>(Resource.Id.defaultText);
        defaultText.Text = viewModel.Description;

        // Each additional description becomes a row with a bold key, 8 dp from its value, and 2 dp
        // of space above the row. Rows are added after the default text, in the order the
        // dictionary enumerates them.
        foreach (var (key, value) in viewModel.AdditionalDescriptions)
        {
            var tableRow = new TableRow(descriptionTable.Context)
            {
                LayoutParameters = new TableLayout.LayoutParams()
                { TopMargin = PixelConverter.DpToPx(2, descriptionTable.Context) }
            };

            var keyText = new TextView(tableRow.Context) {
                LayoutParameters = new TableRow.LayoutParams()
                { RightMargin = PixelConverter.DpToPx(8, tableRow.Context) }, Text = key
            };
            keyText.SetTypeface(keyText.Typeface, TypefaceStyle.Bold);
            tableRow.AddView(keyText);

            var valueText = new TextView(tableRow.Context) { Text = value };
            tableRow.AddView(valueText);

            descriptionTable.AddView(tableRow);
        }
    }

    private void UpdateEnabled()
    {
        Alpha = _viewModel.IsEnabled ? EnabledAlpha : DisabledAlpha;
    }
    
    private void UpdateIsVisible()
    {
        Visibility = _viewModel.IsVisible ? ViewStates.Visible : ViewStates.Gone;
    }

    /// <summary>
    /// The trailing asterisk marks unsaved changes. Example: the title "Port" becomes bold "Port*"
    /// when HasChanges turns true and returns to normal-weight "Port" when it turns false. The
    /// marker check keeps repeated events from adding a second asterisk.
    /// </summary>
    private void UpdateTitleStyle()
    {
        var title = _title.Text;
        var hasChangeMarker = title[title.Length - 1] == '*';
        if (_viewModel.HasChanges)
        {
            _title.SetTypeface(_title.Typeface, TypefaceStyle.Bold);
            if (!hasChangeMarker)
            {
                _title.Text += "*";
            }
        }
        else
        {
            // A normal-weight typeface is created from the current one, because passing only the
            // Normal style to SetTypeface does not clear bold.
            _title.SetTypeface(Typeface.Create(_title.Typeface, TypefaceStyle.Normal), TypefaceStyle.Normal);
            if (hasChangeMarker)
            {
                // TrimEnd strips every trailing asterisk, not just one.
                _title.Text = _title.Text.TrimEnd('*');
            }
        }
    }

    private void UpdateUndoButton()
    {
        _undoButton.Visibility = _viewModel.HasChanges ? ViewStates.Visible : ViewStates.Gone;
    }
}
