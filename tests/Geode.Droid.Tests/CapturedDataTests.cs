using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Tests.Helpers;
using Geode.Core.Model;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using Xunit;
using CoreResources = Geode.Core.Properties.Resources;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// Captured data: the files the receiver's capture (started and stopped from the terminal, or stopped by closing it)
    /// wrote, listed with their dates on the page the terminal opens; each row's menu shares the file or deletes it once
    /// the user confirms.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public class CapturedDataTests
    {
        private readonly DroidApp _app;

        public CapturedDataTests(DroidApp app)
        {
            _app = app;
            _app.GoHome();
        }

        private static string CaptureFolder => App.IoC.Get<ILocations>().CaptureInputDataFolder;

        /// <summary>
        /// Opens the captured data page with the terminal's button.
        /// </summary>
        private CapturedInputDataFragment OpenCapturedData()
        {
            var terminal = _app.WaitForScreen<ConsoleFragment>();
            _app.OnMain(() => terminal.View.FindViewById<Button>(Resource.Id.console_captured_data).PerformClick());
            return _app.WaitForScreen<CapturedInputDataFragment>();
        }

        /// <summary>
        /// Gets the capture box of the terminal on screen.
        /// </summary>
        private CheckBox CaptureBox()
        {
            var terminal = _app.WaitForScreen<ConsoleFragment>();
            return _app.OnMain(() => terminal.View.FindViewById<CheckBox>(Resource.Id.console_capture));
        }

        /// <summary>
        /// The row that shows the file, or null.
        /// </summary>
        private View FindRow(CapturedInputDataFragment screen, string fileName) => _app.OnMain(() =>
        {
            var list = (RecyclerView)screen.View;
            return Enumerable.Range(0, list.ChildCount).Select(list.GetChildAt)
                .FirstOrDefault(v => v.FindViewById<TextView>(Resource.Id.textSavedFileName).Text == fileName);
        });

        /// <summary>
        /// The row that shows the file, once the list shows it.
        /// </summary>
        private View Row(CapturedInputDataFragment screen, string fileName)
        {
            View row = null;
            Assert.True(Poll.Until(() => (row = FindRow(screen, fileName)) != null), $"{fileName} was not listed");
            return row;
        }

        private void ChooseFromRowMenu(View row, int itemId)
        {
            _app.OnMain(() => row.FindViewById<ImageButton>(Resource.Id.buttonSavedFileMenu).PerformClick());
            _app.OnMain(() => PopupMenu.Shown.Menu.PerformIdentifierAction(itemId, MenuPerformFlags.None));
        }

        /// <summary>
        /// Opens the terminal with the Geode connected and starts capturing its NMEA with the capture box, which shows
        /// the capture's duration once the capture has written the receiver's data; gives the path of the new file.
        /// </summary>
        private string StartCapture()
        {
            _app.ConnectGeode();
            _app.ChooseFromHome("Terminal");
            var box = CaptureBox();
            var before = Directory.GetFiles(CaptureFolder);
            _app.OnMain(() => box.PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => box.Text) != CoreResources.Terminal_Capture, 10000), "The capture got no data");
            return Directory.GetFiles(CaptureFolder).Except(before).Single();
        }

        /// <summary>
        /// Stops the capture with the terminal's capture box, and gives the path of the file, which holds the Geode's
        /// NMEA.
        /// </summary>
        private string StopCapture(string path)
        {
            var box = CaptureBox();
            _app.OnMain(() => box.PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => box.Text) == CoreResources.Terminal_Capture, 10000), "The capture did not stop");
            Assert.StartsWith("$GP", File.ReadAllText(path));
            return path;
        }

        [Fact]
        public void CapturedFile_IsListedWithItsDate_OnceTheCaptureEnds_AndItsMenuSharesIt()
        {
            var path = StartCapture();
            var name = Path.GetFileName(path);
            try
            {
                var screen = OpenCapturedData();
                Assert.True(File.Exists(path));
                Assert.Null(FindRow(screen, name));
                _app.OnMain(() => _app.Activity.OnBackPressed());

                StopCapture(path);
                screen = OpenCapturedData();
                var row = Row(screen, name);
                Assert.Equal(File.GetLastWriteTime(path).ToString(),
                    _app.OnMain(() => row.FindViewById<TextView>(Resource.Id.textSavedFileCreationDate).Text));

                var started = Context.StartedOutsideApp.Count;
                ChooseFromRowMenu(row, Resource.Id.MenuActionShareFile);
                var chooser = Context.StartedOutsideApp.Skip(started).Single();
                Assert.Equal(Intent.ActionChooser, chooser.Action);
                var share = (Intent)chooser.GetParcelableExtra(Intent.ExtraIntent);
                Assert.Equal(Intent.ActionSend, share.Action);
                Assert.EndsWith(path, share.GetParcelableExtra(Intent.ExtraStream).ToString());
            }
            finally
            {
                (_app.ReceiverHost.Current as HemisphereReceiver)?.CaptureDataStream?.DisableDataCapture().GetAwaiter().GetResult();
                File.Delete(path);
            }
        }

        [Fact]
        public void ClosingTheTerminal_StopsItsCapture_AndDeleteAfterTheUserConfirms_RemovesTheFile_AndCancelKeepsIt()
        {
            var path = StartCapture();
            try
            {
                var stream = ((HemisphereReceiver)_app.ReceiverHost.Current).CaptureDataStream;
                _app.GoHome();
                Assert.True(Poll.Until(() => stream.CapturingFileName == null && !stream.IsAttemptingToLogData), "The capture was not stopped");
                Assert.StartsWith("$GP", File.ReadAllText(path));
                _app.ChooseFromHome("Terminal");
                var screen = OpenCapturedData();

                ChooseFromRowMenu(Row(screen, Path.GetFileName(path)), Resource.Id.MenuActionDeleteFile);
                Answer(DialogButtonType.Negative);
                Assert.True(File.Exists(path));

                ChooseFromRowMenu(Row(screen, Path.GetFileName(path)), Resource.Id.MenuActionDeleteFile);
                Answer(DialogButtonType.Positive);
                Assert.False(File.Exists(path));
                Assert.True(Poll.Until(() => FindRow(screen, Path.GetFileName(path)) == null));
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Answers the delete confirmation.
        /// </summary>
        private void Answer(DialogButtonType button)
        {
            var confirm = _app.WaitForDialog("Delete file");
            _app.OnMain(() => confirm.GetButton((int)button).PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => !Dialog.Shown.Contains(confirm))));
        }
    }
}
