/*
 * The constructor keeps the current units, connects and opens the profiles screen. Create runs the
 * create command, then polls until the new profile is listed, stored, selected and holding the
 * current units. One test exports a profile to JSON and checks that the file deserializes to a
 * matching profile. It then imports that file back through the file picker, which adds a second
 * profile that becomes selected. The other test creates two profiles with different units and
 * checks that selecting the first restores its units, both in memory and in storage.
 */
using System;
using System.IO;
using System.Linq;
using GARRINIX.Tests.Helpers;
using Geode.Core.Model;
using Geode.Core.Tests.Helpers;
using Geode.Core.ViewModel.Profiles;
using Newtonsoft.Json;
using SELVEREN.Common.Core.Units;
using Xunit;

namespace Geode.Core.Tests
{
    /// <summary>
    /// The profiles screen keeps the receiver's and the app's settings as named profiles.
    /// </summary>
    [Collection(AppCollection.Name)]
    public sealed class ProfileTests : IDisposable
    {
        private readonly AppFixture _app;
        private readonly ManageProfilesMessage _message = new ManageProfilesMessage();
        private readonly ManageProfilesViewModel _screen;
        private readonly UnitSystem _units;

        public ProfileTests(AppFixture app)
        {
            _app = app;
            // The starting units are kept so Dispose can restore them and a test can switch to the
            // other system.
            _units = _app.Settings.CurrentUnits;
            _app.Connect();
            _message.Show();
            _screen = Assert.IsType<ManageProfilesViewModel>(_app.CurrentViewModel);
            Assert.True(_screen.IsEnabled);
        }

        [Fact]
        public void CreatedProfileIsExportedToAFileAndImportsBack()
        {
            var created = Create("Survey");

            _screen.ExportProfileCommand.Execute(created);
            var file = Path.Combine(_app.Locations.ExportFilesFolder, "Survey.json");
            // The file is polled for, because the export is not finished when the command returns.
            Assert.True(Poll.Until(() => File.Exists(file)));
            Assert.True(created.Matches(JsonConvert.DeserializeObject<ConfigurationProfileModel>(File.ReadAllText(file))));

            // The picker helper hands this path to the import command instead of asking the user.
            _app.FilePicker.NextFile = file;
            _screen.ImportProfileCommand.Execute(null);

            // The second condition waits until the imported copy is selected, not just listed.
            Assert.True(Poll.Until(() => _screen.ConfigurationProfiles.Count == 2 && _screen.SelectedProfile != created));
            var imported = _screen.ConfigurationProfiles.Last();
            Assert.Equal("Survey", imported.ProfileName);
            // Matches compares the settings; the imported profile is a separate object holding the
            // same values.
            Assert.True(imported.Matches(created));
            Assert.Same(imported, _screen.SelectedProfile);
        }

        [Fact]
        public void SelectingAProfileAppliesTheSettingsItHolds()
        {
            var first = Create("First");
            // The units are flipped between the two creations, for example Metric to Imperial.
            // Second then holds the other system, and selecting First must switch back.
            _app.Settings.CurrentUnits = _units == UnitSystem.Metric ? UnitSystem.Imperial : UnitSystem.Metric;
            Create("Second");

            _screen.SelectedProfile = first;

            Assert.True(Poll.Until(() => _app.Settings.CurrentUnits == _units));
            // Storage is checked too, so the applied settings were saved and not only changed in
            // memory.
            Assert.True(Poll.Until(() => Stored()?.CurrentUnits == _units));
        }

        public void Dispose()
        {
            _message.Hide();
            // The profiles are cleared and the original units saved, so the next test reads the
            // same stored settings it started with.
            _app.Settings.ConfigurationProfiles.Clear();
            _app.Settings.CurrentUnits = _units;
            _app.Settings.Save(_app.Storage);
        }

        /// <summary>
        /// Creates a profile of the current settings, as the create profile dialog does.
        /// </summary>
        private ConfigurationProfileModel Create(string name)
        {
            _screen.CreateProfileCommand.Execute(name);
            ConfigurationProfileModel profile = null;
            // profile is assigned inside the predicate, so the poll both waits for the new entry
            // and captures it.
            Assert.True(Poll.Until(() => (profile = _screen.ConfigurationProfiles.FirstOrDefault(p => p.ProfileName == name)) != null));
            // Comparing with true counts a null read, taken while the file is being written, as
            // not yet stored.
            Assert.True(Poll.Until(() => Stored()?.ConfigurationProfiles.Any(p => p.ProfileName == name) == true));
            Assert.Same(profile, _screen.SelectedProfile);
            // A new profile takes the units in use when it is created.
            Assert.Equal(_app.Settings.CurrentUnits, profile.ApplicationUnits);
            return profile;
        }

        /// <summary>
        /// Reads the app settings back from storage, as the app does when it starts; null while
        /// the file is being written.
        /// </summary>
        private AppSettings Stored()
        {
            // A fresh StorageManager is built on every call, so each read goes to the stored file.
            return new StorageManager(_app.Locations, NullLogger.Instance).Local.GetAppSettings();
        }
    }
}
