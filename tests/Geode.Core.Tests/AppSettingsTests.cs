/*
 * Drives the preferences screen through a shared app fixture and reads settings back with a fresh
 * StorageManager to show they reached storage. The constructor records the current units and
 * position format and opens the screen. Dispose restores and saves them, so each test leaves
 * storage as it found it for the next test in the collection.
 */
using System;
using System.Linq;
using GARRINIX.Tests.Helpers;
using Geode.Core.Model;
using Geode.Core.Properties;
using Geode.Core.Tests.Helpers;
using Geode.Core.ViewModel;
using SELVEREN.Common.Core.Units;
using Xunit;

namespace Geode.Core.Tests
{
    /// <summary>
    /// The preferences screen saves the units and the position format to storage.
    /// </summary>
    [Collection(AppCollection.Name)]
    public sealed class AppSettingsTests : IDisposable
    {
        /// <summary>
        /// The collection attribute shares one AppFixture across these tests and keeps them from
        /// running in parallel with each other.
        /// </summary>
        private readonly AppFixture _app;
        private readonly UnitSystem _units;
        private readonly string _positionFormat;
        private readonly AppSettingsMessage _message = new AppSettingsMessage();
        private readonly AppSettingsViewModel _screen;

        public AppSettingsTests(AppFixture app)
        {
            _app = app;
            // Drops notifications left by earlier tests so that WaitForUserNotification can only
            // find ones this test raises.
            _app.Notifications.Clear();
            _units = _app.Settings.CurrentUnits;
            _positionFormat = _app.Settings.GnssSettings.PositionStringFormat;
            _message.Show();
            _screen = Assert.IsType<AppSettingsViewModel>(_app.CurrentViewModel);
        }

        private ApplicationUnitsSettingViewModel Units => _screen.Settings.OfType<ApplicationUnitsSettingViewModel>().Single();

        private PositionFormatSettingViewModel Format => _screen.Settings.OfType<PositionFormatSettingViewModel>().Single();

        [Fact]
        public void SavedUnitsAndPositionFormatAreReadBackFromStorage()
        {
            Assert.False(_screen.SaveCommand.CanExecute(null));
            // Choosing the opposite of the starting units guarantees a real change whatever the
            // fixture held; e.g. if the units were Metric, IsImperial becomes true.
            Units.IsImperial = _units == UnitSystem.Metric;
            Format.IsDegreesMinutesSeconds = true;
            Assert.True(_screen.SaveCommand.CanExecute(null));

            _screen.SaveCommand.Execute(null);

            // A new StorageManager reads from storage instead of the in-memory settings.
            var stored = new StorageManager(_app.Locations, NullLogger.Instance).Local.GetAppSettings();
            Assert.Equal(_units == UnitSystem.Metric ? UnitSystem.Imperial : UnitSystem.Metric, stored.CurrentUnits);
            Assert.Equal(PositionFormat.DegreesMinutesSeconds, stored.GnssSettings.PositionStringFormat);
            Assert.False(_screen.SaveCommand.CanExecute(null));
        }

        [Fact]
        public void LeavingWithUnsavedChangesAsksAndYesSaves()
        {
            Units.IsImperial = _units == UnitSystem.Metric;

            _app.ViewHost.NavigateBackCommand.Execute(null);

            var question = _app.Notifications.WaitForUserNotification(n => n.Message == Resources.DoYouWantToSaveChanges);
            Assert.NotNull(question);
            // The screen is still current, because leaving waits for the answer.
            Assert.Same(_screen, _app.CurrentViewModel);
            question.Actions.Single(a => a.ActionMessage == Resources.Yes).Action.Execute(null);

            var stored = new StorageManager(_app.Locations, NullLogger.Instance).Local.GetAppSettings();
            Assert.NotEqual(_units, stored.CurrentUnits);
            Assert.NotSame(_screen, _app.CurrentViewModel);
        }

        public void Dispose()
        {
            // The second test navigates away, so the screen may already be hidden.
            if (_message.IsShowing)
            {
                _message.Hide();
            }

            _app.Settings.CurrentUnits = _units;
            _app.Settings.GnssSettings.PositionStringFormat = _positionFormat;
            _app.Settings.Save(_app.Storage);
        }
    }
}
