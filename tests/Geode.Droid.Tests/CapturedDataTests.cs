using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using GARRINIX.Devices.Hemisphere;
using GARRINIX.Tests.Helpers;
using Geode.Core.Model;
using Geode.Core.ViewModel;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using Xunit;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// Captured data: the files the receiver's capture wrote, listed with their dates; each row's menu shares the
    /// file or deletes it once the user confirms.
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
        /// Opens the captured data page as the waypoints screen's command does (MapViewModel.OpenFilesPage; that screen
        /// has no fragment yet): the message names the file a running capture writes, which the page leaves out.
        /// </summary>
        private CapturedInputDataFragment OpenCapturedData()
        {
            var capturing = (_app.ReceiverHost.Current as HemisphereReceiver)?.CaptureDataStream?.CapturingFileName;
            _app.OnMain(() => new CapturedInputDataMessage(App.IoC.Get<ILocations>(), capturing ?? string.Empty).Show());
            return _app.WaitForScreen<CapturedInputDataFragment>();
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
        /// Starts capturing the connected Geode's NMEA as the console screen does (a CaptureDataStream on the receiver,
        /// writing to the captured data folder), and gives the capture once it has written the receiver's data.
        /// </summary>
        private CaptureDataStream StartCapture()
        {
            _app.ConnectGeode();
            var receiver = (HemisphereReceiver)_app.ReceiverHost.Current;
            var capture = receiver.CaptureDataStream = new CaptureDataStream(_app.ReceiverHost, CaptureFolder);
            var written = 0;
            capture.WriteDataFromInput += (sender, e) => Interlocked.Increment(ref written);
            capture.UpdateReceiver();
            capture.EnableNmea();
            Assert.True(Poll.Until(() => Volatile.Read(ref written) > 1, 10000), "The capture got no data");
            return capture;
        }

        /// <summary>
        /// Stops the capture, and gives the path of the file it wrote.
        /// </summary>
        private string StopCapture(CaptureDataStream capture)
        {
            var path = Path.Combine(CaptureFolder, capture.DisableDataCapture().GetAwaiter().GetResult());
            ((HemisphereReceiver)_app.ReceiverHost.Current).CaptureDataStream = null;
            Assert.StartsWith("$GP", File.ReadAllText(path));
            return path;
        }

        [Fact]
        public void CapturedFile_IsListedWithItsDate_OnceTheCaptureEnds_AndItsMenuSharesIt()
        {
            var capture = StartCapture();
            var name = capture.CapturingFileName;
            var path = Path.Combine(CaptureFolder, name);
            try
            {
                var screen = OpenCapturedData();
                Assert.True(File.Exists(path));
                Assert.Null(FindRow(screen, name));
                _app.GoHome();

                StopCapture(capture);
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
                if (capture.IsAttemptingToLogData)
                {
                    StopCapture(capture);
                }

                File.Delete(path);
            }
        }

        [Fact]
        public void Delete_AfterTheUserConfirms_RemovesTheFile_AndCancelKeepsIt()
        {
            var path = StopCapture(StartCapture());
            try
            {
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
