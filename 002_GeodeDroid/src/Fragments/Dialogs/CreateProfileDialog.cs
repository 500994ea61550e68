/*
 * Shows a dialog asking for a new profile name and, on OK, passes the entered text to the view
 * model's CreateProfileCommand. Blank or whitespace-only input does not run the command; a short
 * toast repeats the prompt instead. The dialog is built on App.CurrentActivity, so it has to be
 * called while that activity exists.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using Geode.Core.ViewModel.Profiles;

using CoreResources = Geode.Core.Properties.Resources;

namespace Geode.Droid.Fragments.Dialogs;

public static class CreateProfileDialog
{
    public static void ShowCreateProfileDialog(ManageProfilesViewModel viewModel)
    {
        View view = App.CurrentActivity.LayoutInflater.Inflate(Resource.Layout.dialog_create_profile, null, false);

        EditText enteredProfileName = view.FindViewById<EditText>(Resource.Id.profileName);
        TextView dialogText = view.FindViewById<TextView>(Resource.Id.dialog_message);
        dialogText.Text = CoreResources.EnterProfileName;

        AlertDialog.Builder builder = new AlertDialog.Builder(App.CurrentActivity);
        // Back presses and outside taps are ignored, so only OK or Cancel can end the dialog.
        builder.SetCancelable(false);
        builder.SetView(view);
        builder.SetTitle(CoreResources.EnterProfileName);
        builder.SetPositiveButton(Resource.String.ok, (s, args) =>
        {
            if (!string.IsNullOrWhiteSpace(enteredProfileName.Text))
            {
                viewModel.CreateProfileCommand.Execute(enteredProfileName.Text);
            }
            else
            {
                Toast.MakeText(App.CurrentActivity, CoreResources.EnterProfileName, ToastLength.Short)?.Show();
            }
        });

        builder.SetNegativeButton(Resource.String.cancel, (s, args) =>
        {
            // Do Nothing
        });

        builder.Create();
        builder.Show();
    }
}
