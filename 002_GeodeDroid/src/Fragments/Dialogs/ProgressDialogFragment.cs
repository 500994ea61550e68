/*
 * Shows a modal progress dialog driven by a ProgressMessage, which LoadViewModel must supply
 * before the dialog is created. The message decides whether the indicator is indeterminate,
 * whether the user may cancel and what the cancel button says. Status and progress changes from
 * the message are posted to the main thread before they touch the views. Cancelling, by button or
 * by back press, runs the message's CancelCommand when it has one.
 */
using System;
using System.ComponentModel;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Google.Android.Material.ProgressIndicator;

using Mvvm.Core;
using Mvvm.Core.ViewModel;

namespace Geode.Droid.Fragments.Dialogs;

public class ProgressDialogFragment : DialogFragmentBase
{
    /// <summary>
    /// Shown whenever the message reports no status.
    /// </summary>
    private const string StatusPlaceholder = "Loading…";

    private ProgressMessage _message;
    private CircularProgressIndicator _progressIndicator;
    private TextView _status;

    private View CreateProgressView()
    {
        var view = App.CurrentActivity.LayoutInflater.Inflate(Resource.Layout.dialog_progress, null);

        _progressIndicator = view.FindViewById<CircularProgressIndicator>(Resource.Id.progress)!;
        _progressIndicator.Indeterminate = _message.Indeterminant;
        // Only a determinate indicator gets a maximum of 100, the current progress and a progress
        // subscription; an indeterminate one just animates.
        if (!_message.Indeterminant)
        {
            _progressIndicator.Max = 100;
            _progressIndicator.Progress = _message.Progress;
            _message.ProgressChanged += OnProgressChanged;
        }

        _status = view.FindViewById<TextView>(Resource.Id.txOperationStatus);
        SetStatusText();

        return view;
    }

    public override void LoadViewModel(ScreenChangeMessage msg)
    {
        base.LoadViewModel(msg);
        _message = (ProgressMessage)msg;
    }

    /// <summary>
    /// Called when the dialog is cancelled, for example by a back press while Cancelable is true;
    /// the null-conditional call skips messages without a command.
    /// </summary>
    public override void OnCancel(IDialogInterface dialog)
    {
        _message.CancelCommand?.Execute(null);
    }

    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        // Disallowing cancellation also stops the back button from closing the dialog.
        Cancelable = _message.AllowsCancellation;
        AlertDialog.Builder builder = new(
            App.CurrentActivity,
            Resource.Style.AlertDialogThemeWithNoMinWidth);

        View view = CreateProgressView();
        builder.SetView(view);

        if (_message.AllowsCancellation)
        {
            // An empty CancelText falls back to the standard cancel string.
            if (string.IsNullOrEmpty(_message.CancelText))
            {
                builder.SetNegativeButton(Resource.String.cancel, (sender, args) =>
                {
                    _message.CancelCommand?.Execute(null);
                });
            }
            else
            {
                builder.SetNegativeButton(_message.CancelText, (sender, args) =>
                {
                    _message.CancelCommand?.Execute(null);
                });
            }
        }

        AlertDialog alert = builder.Create();
        // Tapping outside never closes the dialog, even when cancellation is allowed.
        alert.SetCanceledOnTouchOutside(false);
        _message.StatusChanged += OnMessageStatusChanged;

        return alert;
    }

    public override void OnDestroyView()
    {
        // Removing a handler that was never added has no effect, so this also holds for
        // indeterminate dialogs, which never subscribed.
        _message.ProgressChanged -= OnProgressChanged;
        base.OnDestroyView();
    }

    private void OnMessageStatusChanged(object sender, EventArgs e)
    {
        // The status view is assigned in CreateProgressView; until then there is no view to
        // update.
        if (_status is not null)
        {
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(SetStatusText);
        }
    }

    private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() => { _progressIndicator.Progress = e.ProgressPercentage; });
    }

    private void SetStatusText()
    {
        _status.Text = _message.HasStatus ? _message.Status : StatusPlaceholder;
    }
}
