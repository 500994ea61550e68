using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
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
        /// Opens the captured data page as the waypoints screen's command does.
        /// </summary>
        private CapturedInputDataFragment OpenCapturedData()
        {
            _app.OnMain(() => App.IoC.Get<MapViewModel>().OpenFilesPageCommand.Execute(null));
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

        private string WriteCapture()
        {
            var path = Path.Combine(CaptureFolder, $"Nmea_{Guid.NewGuid():N}.txt");
            File.WriteAllText(path, "$GPGGA,\r\n");
            return path;
        }

        [Fact]
        public void CapturedFile_IsListedWithItsDate_AndItsMenuSharesIt()
        {
            var path = WriteCapture();
            try
            {
                var screen = OpenCapturedData();
                var row = Row(screen, Path.GetFileName(path));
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
                File.Delete(path);
            }
        }

        [Fact]
        public void Delete_AfterTheUserConfirms_RemovesTheFile_AndCancelKeepsIt()
        {
            var path = WriteCapture();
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
            AlertDialog confirm = null;
            Assert.True(Poll.Until(() => (confirm = _app.OnMain(() =>
                Dialog.Shown.OfType<AlertDialog>().FirstOrDefault(d => d.Title == "Delete file"))) != null),
                "Delete did not ask for confirmation");
            _app.OnMain(() => confirm.GetButton((int)button).PerformClick());
            Assert.True(Poll.Until(() => _app.OnMain(() => !Dialog.Shown.Contains(confirm))));
        }
    }
}
