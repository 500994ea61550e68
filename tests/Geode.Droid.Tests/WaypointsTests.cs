/*
 * Tests the waypoints screen with the shared app. It saves the receiver's current position under a
 * typed or generated name, then selects and deletes rows. It exports to a file that is handed to a
 * share chooser, opens the captured-data page, and checks that saving is refused without a
 * position. Buttons are pressed through Press, which snapshots the shown dialogs first and returns
 * the one new AlertDialog. Rows are read from the recycler list by adapter position. Saved
 * waypoints stay in the shared app, so the tests that save end with DeleteAll to leave the list
 * empty.
 */
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using GARRINIX.Tests.Helpers;
using Geode.Core.ViewModel;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using Xunit;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// The waypoints screen: the receiver's position saved with a typed name or the one the app
    /// gives, the selected waypoints deleted, the waypoints exported to a file that is shared, and
    /// the captured data page; no position, no save. Each test deletes the waypoints it saved.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public class WaypointsTests
    {
        private readonly DroidApp _app;

        public WaypointsTests(DroidApp app)
        {
            _app = app;
            _app.GoHome();
        }

        [Fact]
        public void SavedWaypoints_AreListed_AndDeletingTheSelectedOneLeavesTheOther()
        {
            ConnectGeode();
            var screen = OpenWaypoints();

            Save(screen, "Gate");
            Save(screen, string.Empty);
            // The list is expected to hold two rows, with the generated "Waypoint <number>" name
            // first and "Gate" second.
            var names = Names(screen);
            Assert.Equal(2, names.Length);
            Assert.Matches("^Waypoint [0-9]+$", names[0]);
            Assert.Equal("Gate", names[1]);

            // Tapping row 1 selects "Gate", which the row shows through its Activated state.
            Tap(screen, 1);
            Assert.True(_app.OnMain(() => Row(screen, 1).Activated));
            var confirm = Press(screen, Resource.Id.button_delete_waypoints);
            // The confirmation names the selected waypoint, including the trailing space the
            // message carries.
            Assert.Equal("Delete \"Gate\" from saved locations? ", confirm.Message);
            _app.OnMain(() => confirm.GetButton((int)DialogButtonType.Positive).PerformClick());

            // Only the generated waypoint may remain, compared with the name read before the
            // delete.
            Assert.True(Poll.Until(() => Names(screen).SequenceEqual(new[] { names[0] })), string.Join(", ", Names(screen)));
            Assert.True(Poll.Until(() => Toast.Shown.Contains("Waypoint \"Gate\" deleted.")));

            DeleteAll(screen);
        }

        [Fact]
        public void Export_WritesAKmlFileAndSharesIt_AndExportingToItsNameAgainAsksFirst()
        {
            ConnectGeode();
            var screen = OpenWaypoints();
            Save(screen, "Gate");
            // StartedOutsideApp counts intents sent out of the app: the export must add one, and
            // the cancelled second export must add none.
            var shared = Context.StartedOutsideApp.Count;

            var export = Press(screen, Resource.Id.button_export_waypoints);
            _app.OnMain(() =>
            {
                export.FindViewById<EditText>(Resource.Id.geode_filename).Text = "trip";
                var format = export.FindViewById<Spinner>(Resource.Id.saveFileType);
                // The format spinner's adapter holds ExportWaypointsFormat values, so the Kml
                // position is found by value rather than assumed.
                format.SetSelection(Enumerable.Range(0, format.Adapter.Count)
                    .First(i => ((ArrayAdapter<Core.Model.ExportWaypointsFormat>)format.Adapter).GetItem(i) == Core.Model.ExportWaypointsFormat.Kml));
            });
            _app.OnMain(() => export.GetButton((int)DialogButtonType.Positive).PerformClick());

            Assert.True(Poll.Until(() => Context.StartedOutsideApp.Count > shared));
            var chooser = Context.StartedOutsideApp.Last();
            Assert.Equal(Intent.ActionChooser, chooser.Action);
            // The share arrives as a chooser whose wrapped intent is a send carrying the file as
            // its stream extra.
            var send = (Intent)chooser.GetParcelableExtra(Intent.ExtraIntent);
            Assert.Equal(Intent.ActionSend, send.Action);
            // The stream extra's text is split once at "/root" and the remainder is read as a
            // local path; for example, ".../root/files/trip.kml" gives "/files/trip.kml".
            var path = send.GetParcelableExtra(Intent.ExtraStream).ToString().Split("/root", 2)[1];
            Assert.EndsWith("/trip.kml", path);
            var kml = File.ReadAllText(path);
            Assert.Contains("<name>Gate</name>", kml);
            // Waits until the waypoints screen is current again before the next save.
            _app.WaitForScreen<WaypointsFragment>();

            // The dialog says that exporting replaces the file of that name; cancelled, it does not.
            Save(screen, "Bridge");
            export = Press(screen, Resource.Id.button_export_waypoints);
            Assert.Equal("Overwrite export files", export.Title);
            Assert.Equal("Exporting replaces an earlier export file of the same name.", export.Message);
            _app.OnMain(() =>
            {
                export.FindViewById<EditText>(Resource.Id.geode_filename).Text = "trip";
                export.GetButton((int)DialogButtonType.Negative).PerformClick();
            });
            // Cancel must return to the waypoints screen.
            Assert.True(Poll.Until(() => _app.OnMain(() => _app.Screen) is WaypointsFragment));
            // The file's text is unchanged and no new share was started, so cancelling wrote
            // nothing.
            Assert.Equal(kml, File.ReadAllText(path));
            Assert.Equal(shared + 1, Context.StartedOutsideApp.Count);

            DeleteAll(screen);
        }

        [Fact]
        public void FilesButton_OpensTheCapturedDataPage()
        {
            var screen = OpenWaypoints();

            _app.OnMain(() => screen.View.FindViewById<Button>(Resource.Id.button_captured_data).PerformClick());

            _app.WaitForScreen<CapturedInputDataFragment>();
        }

        [Fact]
        public void SavingWithNoPosition_ShowsTheToast_AndNoDialog()
        {
            // Disconnected, the receiver gives no position.
            _app.DisconnectGeode();
            var screen = OpenWaypoints();
            var toasts = Toast.Shown.Count;

            _app.OnMain(() => screen.View.FindViewById<Button>(Resource.Id.button_save_waypoint).PerformClick());

            Assert.True(Poll.Until(() => Toast.Shown.Skip(toasts).Contains("No location found, please capture a valid location.")));
            // None of the AlertDialogs shown may be the "Save location" dialog.
            Assert.DoesNotContain(_app.OnMain(() => Dialog.Shown.OfType<AlertDialog>()), d => d.Title == "Save location");
        }

        /// <summary>
        /// Connects the Geode and waits for its receiver's position.
        /// </summary>
        private void ConnectGeode()
        {
            _app.ConnectGeode();
            // Saving needs a position, so this waits with the longer timeout and reports "No
            // position" if none comes.
            Assert.True(Poll.Until(() => _app.ReceiverHost.Current.Position != null, 10000), "No position");
        }

        private WaypointsFragment OpenWaypoints()
        {
            _app.ChooseFromHome("Waypoints");
            return _app.WaitForScreen<WaypointsFragment>();
        }

        /// <summary>
        /// Saves the position with the save button, typing the name unless it is empty.
        /// </summary>
        private void Save(WaypointsFragment screen, string name)
        {
            // Row count before saving; the save is taken as done once the list shows one more row.
            var count = Names(screen).Length;
            var dialog = Press(screen, Resource.Id.button_save_waypoint);
            Assert.Equal("Save location", dialog.Title);
            _app.OnMain(() =>
            {
                // The name is always assigned, so an empty string leaves the field empty, which
                // the first test expects to produce a generated name.
                dialog.FindViewById<EditText>(Resource.Id.pointDescriptionText).Text = name;
                dialog.GetButton((int)DialogButtonType.Positive).PerformClick();
            });
            Assert.True(Poll.Until(() => Names(screen).Length == count + 1));
        }

        /// <summary>
        /// Selects every row and deletes them.
        /// </summary>
        private void DeleteAll(WaypointsFragment screen)
        {
            // Each row is tapped once to select it, and the bound is read again on each pass.
            for (var i = 0; i < Names(screen).Length; i++)
            {
                Tap(screen, i);
            }

            // With every row selected, one confirmation deletes them all.
            var confirm = Press(screen, Resource.Id.button_delete_waypoints);
            _app.OnMain(() => confirm.GetButton((int)DialogButtonType.Positive).PerformClick());
            Assert.True(Poll.Until(() => Names(screen).Length == 0));
        }

        /// <summary>
        /// Presses the screen's button and gives the dialog it shows.
        /// </summary>
        private AlertDialog Press(WaypointsFragment screen, int button)
        {
            // Dialogs shown before the press are recorded so the new one is found by difference;
            // SingleOrDefault yields null until it appears and throws if two new ones are open.
            var shown = _app.OnMain(() => Dialog.Shown.ToList());
            _app.OnMain(() => screen.View.FindViewById<Button>(button).PerformClick());
            AlertDialog dialog = null;
            Assert.True(Poll.Until(() => (dialog = _app.OnMain(() => Dialog.Shown.Except(shown).OfType<AlertDialog>().SingleOrDefault())) != null));
            return dialog;
        }

        private void Tap(WaypointsFragment screen, int position)
        {
            _app.OnMain(() => Row(screen, position).PerformClick());
        }

        /// <summary>
        /// The row's view, taken from the recycler view's holder for that adapter position.
        /// </summary>
        private static Android.Views.View Row(WaypointsFragment screen, int position) =>
            screen.View.FindViewById<RecyclerView>(Resource.Id.waypoint_list).FindViewHolderForAdapterPosition(position).ItemView;

        /// <summary>
        /// Gets the names the rows show, top first.
        /// </summary>
        private string[] Names(WaypointsFragment screen) => _app.OnMain(() =>
        {
            var list = screen.View.FindViewById<RecyclerView>(Resource.Id.waypoint_list);
            // ChildCount bounds the positions read, so the names are those of the rows currently
            // laid out, top first.
            return Enumerable.Range(0, list.ChildCount)
                .Select(i => list.FindViewHolderForAdapterPosition(i).ItemView.FindViewById<TextView>(Resource.Id.textview_name).Text)
                .ToArray();
        });
    }
}
