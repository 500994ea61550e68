using System.Linq;
using Android.App;
using Android.Content;
using GARRINIX.Tests.Helpers;
using Geode.Core.ViewModel;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using Xunit;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// Receiver settings: the receiver's settings groups as cards, saving a changed value to the receiver, undo, a
    /// group's own page and the port the settings go to.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public class ReceiverSettingsTests
    {
        private readonly DroidApp _app;

        public ReceiverSettingsTests(DroidApp app)
        {
            _app = app;
            _app.GoHome();
        }

        private AlertDialog WaitForDialog(string title)
        {
            AlertDialog dialog = null;
            Assert.True(Poll.Until(() => (dialog = _app.OnMain(() =>
                Dialog.Shown.OfType<AlertDialog>().FirstOrDefault(d => d.Title == title))) != null), $"'{title}' was not shown");
            return dialog;
        }

        [Fact]
        public void ReceiverSettings_WithNoReceiver_WarnAndClose()
        {
            _app.ChooseFromHome("Receiver settings");

            var warning = WaitForDialog("Receiver Disconnected");
            _app.OnMain(() => warning.GetButton((int)DialogButtonType.Positive).PerformClick());
            _app.WaitForScreen<HomeFragment>();
            Assert.Equal(0, _app.OnMain(() => _app.Activity.SupportFragmentManager.BackStackEntryCount));
        }
    }
}
