using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

using Mvvm.Core;
using Mvvm.Core.ViewModel.FormOverlay;

namespace Geode.Droid.Fragments.Dialogs;

/// <summary>
/// A form (FormOverlayMessage) of text items: a text field for each, typed into its item; OK,
/// enabled while the form's OK command can run, and Cancel. Back does not close it.
/// </summary>
public class FormOverlayDialogFragment : DialogFragmentBase
{
    private FormOverlayMessage _message;

    public override void LoadViewModel(ScreenChangeMessage msg)
    {
        base.LoadViewModel(msg);
        _message = (FormOverlayMessage)msg;
        Cancelable = false;
    }

    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        var fields = (LinearLayout)App.CurrentActivity.LayoutInflater.Inflate(Resource.Layout.dialog_form_overlay, null, false);
        foreach (var item in _message.Data.FormItems.Cast<StringFormItem>())
        {
            var field = new EditText(Context) { Hint = item.DisplayName, Text = item.Value };
            field.AfterTextChanged += (s, e) => item.Value = field.Text;
            fields.AddView(field);
        }

        _message.ViewModel.OkCommand.CanExecuteChanged += OnOkCanExecuteChanged;

        return new AlertDialog.Builder(Context)
            .SetTitle(_message.Data.Title)
            .SetView(fields)
            .SetPositiveButton(Resource.String.ok, (s, e) => _message.ViewModel.OkCommand.Execute(null))
            .SetNegativeButton(Resource.String.cancel, (s, e) => _message.ViewModel.CancelCommand.Execute(null))
            .Create();
    }

    /// <summary>
    /// The dialog shows before the fragment resumes, so its buttons are there.
    /// </summary>
    public override void OnResume()
    {
        base.OnResume();
        OnOkCanExecuteChanged(this, EventArgs.Empty);
    }

    public override void OnDestroyView()
    {
        _message.ViewModel.OkCommand.CanExecuteChanged -= OnOkCanExecuteChanged;
        base.OnDestroyView();
    }

    private void OnOkCanExecuteChanged(object sender, EventArgs e)
    {
        var ok = ((AlertDialog)Dialog)?.GetButton((int)DialogButtonType.Positive);
        if (ok != null)
        {
            ok.Enabled = _message.ViewModel.OkCommand.CanExecute(null);
        }
    }
}
