/*
 * Drives the manage profiles screen through its real views. Each test reaches the screen with
 * OpenManageProfiles, which can first save a profile through the create dialog, then acts on a row
 * with Choose and reads the rows with Profiles. Export is observed through Share.Requests. Import
 * is steered by putting a file path in the FilePicker.ResultSetting environment variable before
 * tapping import. Progress dialogs are tracked by copying Dialog.Shown before an action and then
 * waiting in WaitForProgressToClose. Dispose clears the variable so a path from one test never
 * steers a later test's picker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using GARRINIX.Tests.Helpers;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Storage;
using Xunit;
using CoreResources = Geode.Core.Properties.Resources;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// The manage profiles screen, opened from the receiver settings: the saved profiles, each
    /// exported, applied or deleted from its menu, and a profile imported from a picked file. Each
    /// test deletes the profiles it made.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public sealed class ManageProfilesTests : IDisposable
    {
        private readonly DroidApp _app;

        /// <summary>
        /// Each test returns the shared fixture to the home screen and connects the Geode first, so
        /// every test starts from the same place with a receiver present.
        /// </summary>
        public ManageProfilesTests(DroidApp app)
        {
            _app = app;
            _app.GoHome();
            _app.ConnectGeode();
        }

        [Fact]
        public void ExportedAndDeletedProfile_ComesBackByImport()
        {
            var screen = OpenManageProfiles("Survey");
            // The count taken before exporting lets the wait below look only at share requests
            // this test caused.
            var shared = Share.Requests.Count;

            Choose(screen, "Survey", Resource.Id.MenuActionExportProfile);
            Assert.True(Poll.Until(() => Share.Requests.Count > shared, 10000));
            // The newest share request holds the exported file; the test expects its name to come
            // from the profile name and its JSON to hold that name.
            var exported = Share.Requests.Last().File.FullPath;
            Assert.Equal("Survey.json", Path.GetFileName(exported));
            Assert.Contains("\"ProfileName\":\"Survey\"", File.ReadAllText(exported));

            // Deleting before the import means the later list check can only pass if the profile
            // came back from the file.
            Delete(screen, "Survey");

            Environment.SetEnvironmentVariable(FilePicker.ResultSetting, exported);
            // Dialogs already open are copied here so that WaitForProgressToClose waits only for
            // the import's own dialogs.
            var shown = _app.OnMain(() => Dialog.Shown.ToList());
            _app.OnMain(() => screen.View.FindViewById<Button>(Resource.Id.button_import_profile).PerformClick());
            // The list must become exactly one Survey row, so an import that adds a duplicate row
            // fails; the joined rows become the failure message.
            Assert.True(Poll.Until(() => Profiles(screen).SequenceEqual(new[] { "Survey" }), 10000), string.Join(", ", Profiles(screen)));
            WaitForProgressToClose(shown);

            Delete(screen, "Survey");
        }

        [Fact]
        public void AppliedProfile_SendsItsSettingsToTheReceiver()
        {
            var screen = OpenManageProfiles("Survey");
            // Only commands sent after this count are searched, so output from connecting or
            // opening the screen cannot satisfy the check.
            var sent = _app.Receiver.Commands.Count;
            var shown = _app.OnMain(() => Dialog.Shown.ToList());

            Choose(screen, "Survey", Resource.Id.MenuActionApplyProfile);

            // The apply must put this exact command string on the receiver within the wait; on
            // failure, every command sent since the count is shown.
            Assert.True(Poll.Until(() => _app.Receiver.Commands.Skip(sent).Any(c => c == "$JASC,GPGGA,1"), 15000),
                string.Join("|", _app.Receiver.Commands.Skip(sent)));
            WaitForProgressToClose(shown);

            Delete(screen, "Survey");
        }

        [Fact]
        public void DeletingAProfile_AsksFirst_AndCancelKeepsIt()
        {
            var screen = OpenManageProfiles("Survey");

            Choose(screen, "Survey", Resource.Id.MenuActionDeleteProfile);
            var confirm = _app.WaitForDialog(CoreResources.DeleteProfile);
            Assert.Equal(string.Format(CoreResources.ConfirmDeleteMessage, "Survey"), confirm.Message);
            // The negative button cancels, and the wait until the dialog has left Dialog.Shown
            // makes the list read below see the screen after the dialog closed.
            _app.OnMain(() => confirm.GetButton((int)DialogButtonType.Negative).PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => !Dialog.Shown.Contains(confirm))));

            Assert.Equal(new[] { "Survey" }, Profiles(screen));
            Delete(screen, "Survey");
        }

        [Fact]
        public void ImportOfAFileThatIsNoProfile_IsReported()
        {
            // Passing null skips creating a profile, so the screen must open with an empty list.
            var screen = OpenManageProfiles(null);
            // A fresh name in the temp folder keeps runs apart; the JSON has no ProfileName key,
            // unlike the exported file checked above.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, "{ \"Name\": \"no profile\" }");
            var toasts = Toast.Shown.Count;

            Environment.SetEnvironmentVariable(FilePicker.ResultSetting, file);
            _app.OnMain(() => screen.View.FindViewById<Button>(Resource.Id.button_import_profile).PerformClick());

            // The toast must match exactly: the caption, a newline, then the message formatted
            // with the import's error text.
            var reported = CoreResources.ImportProfileErrorCaption + Environment.NewLine +
                           string.Format(CoreResources.ImportProfileErrorMessage, "Imported file is not a valid profile");
            Assert.True(Poll.Until(() => Toast.Shown.Skip(toasts).Contains(reported), 10000), string.Join("|", Toast.Shown));
            // The rejected file must leave the list empty.
            Assert.Empty(Profiles(screen));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(FilePicker.ResultSetting, null);
        }

        /// <summary>
        /// Opens the receiver settings, makes a profile with the name there (unless it is null),
        /// then opens the manage profiles screen with the settings' manage button.
        /// </summary>
        private ManageProfilesFragment OpenManageProfiles(string profile)
        {
            _app.ChooseFromHome("Receiver settings");
            // The fragment is awaited before its views are touched.
            var settings = _app.WaitForScreen<ConfigurationFragment>();
            // The profile buttons are enabled once the settings are read.
            Assert.True(Poll.Until(() => _app.OnMain(() => settings.View.FindViewById<ImageButton>(Resource.Id.button_manage_profile).Enabled), 15000),
                "The profile buttons stayed disabled");
            // When a name is given, the profile is created here so that every test starts with
            // exactly one known row.
            if (profile != null)
            {
                _app.OnMain(() => settings.View.FindViewById<ImageButton>(Resource.Id.button_create_profile).PerformClick());
                var name = _app.WaitForDialog(CoreResources.EnterProfileName);
                _app.OnMain(() =>
                {
                    // The name is typed and OK is pressed in one OnMain call, so the dialog reads
                    // the typed text when it confirms.
                    name.FindViewById<EditText>(Resource.Id.profileName).Text = profile;
                    name.GetButton((int)DialogButtonType.Positive).PerformClick();
                });
            }

            _app.OnMain(() => settings.View.FindViewById<ImageButton>(Resource.Id.button_manage_profile).PerformClick());
            var screen = _app.WaitForScreen<ManageProfilesFragment>();
            // The list must be exactly the new profile, or empty, so a profile left behind by
            // another test fails here.
            Assert.True(Poll.Until(() => Profiles(screen).SequenceEqual(profile == null ? new string[0] : new[] { profile }), 10000),
                string.Join(", ", Profiles(screen)));
            return screen;
        }

        /// <summary>
        /// Deletes the profile from its menu, confirming.
        /// </summary>
        private void Delete(ManageProfilesFragment screen, string profile)
        {
            Choose(screen, profile, Resource.Id.MenuActionDeleteProfile);
            var confirm = _app.WaitForDialog(CoreResources.DeleteProfile);
            _app.OnMain(() => confirm.GetButton((int)DialogButtonType.Positive).PerformClick());
            // The delete counts as done only once the row is gone from the list.
            Assert.True(Poll.Until(() => !Profiles(screen).Contains(profile)));
        }

        /// <summary>
        /// Taps the profile's row and picks the item of the menu it opens.
        /// </summary>
        private void Choose(ManageProfilesFragment screen, string profile, int item)
        {
            _app.OnMain(() =>
            {
                var list = screen.View.FindViewById<ListView>(Resource.Id.profile_list);
                // Profiles(list) reads the same child views as GetChildAt, so the index found
                // there is the matching child's position; it is passed as both the position and
                // the id.
                var position = Array.IndexOf(Profiles(list), profile);
                list.PerformItemClick(list.GetChildAt(position), position, position);
                // PopupMenu.Shown is the menu the row click opened, and PerformIdentifierAction
                // returns false when the item is not on it, which fails the test.
                Assert.True(PopupMenu.Shown.Menu.PerformIdentifierAction(item, MenuPerformFlags.None));
            });
        }

        /// <summary>
        /// Waits until the dialogs shown since the list was taken (the progress of an import or
        /// an apply) have closed.
        /// </summary>
        private void WaitForProgressToClose(List<Dialog> shown)
        {
            // Except drops the dialogs open before the action, so the wait ends only when every
            // dialog opened since then has closed.
            Assert.True(Poll.Until(() => _app.OnMain(() => !Dialog.Shown.Except(shown).Any()), 15000), "The progress did not close");
        }


        private string[] Profiles(ManageProfilesFragment screen) =>
            _app.OnMain(() => Profiles(screen.View.FindViewById<ListView>(Resource.Id.profile_list)));

        private static string[] Profiles(ListView list) =>
            Enumerable.Range(0, list.ChildCount).Select(i => ((TextView)list.GetChildAt(i)).Text).ToArray();
    }
}
