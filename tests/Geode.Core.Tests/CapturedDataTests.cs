/*
 * Writes three files into the capture folder, then opens the captured data screen through its
 * message, naming one of the files as still being captured. The test checks that the screen lists
 * only the other two files. It then checks that deleting a selected entry removes both the row and
 * the file on disk. Dispose hides the screen and empties the folder, so every test starts from the
 * same three files.
 */
using System;
using System.IO;
using System.Linq;
using Geode.Core.Tests.Helpers;
using Geode.Core.ViewModel;
using Xunit;

namespace Geode.Core.Tests
{
    /// <summary>
    /// The captured data screen lists the files in the capture folder and deletes the ones chosen.
    /// </summary>
    [Collection(AppCollection.Name)]
    public sealed class CapturedDataTests : IDisposable
    {
        private readonly AppFixture _app;
        private readonly CapturedInputDataMessage _message;

        public CapturedDataTests(AppFixture app)
        {
            _app = app;
            foreach (var name in new[] { "first.bin", "second.bin", "capturing.bin" })
            {
                // Each file holds its own name as its text, so no file is empty.
                File.WriteAllText(Path.Combine(_app.Locations.CaptureInputDataFolder, name), name);
            }

            // The file still being captured is named to be left out, as the map's files button does.
            _message = new CapturedInputDataMessage(_app.Locations, "capturing.bin");
        }

        [Fact]
        public void CapturedFilesAreListedAndTheChosenOneDeleted()
        {
            _message.Show();
            var screen = Assert.IsType<CapturedInputDataViewModel>(_app.CurrentViewModel);
            // The names are sorted, so the check does not depend on the order the screen lists
            // them in.
            Assert.Equal(new[] { "first.bin", "second.bin" }, screen.CapturedInputFiles.Select(f => f.FileInfo.Name).OrderBy(n => n));

            screen.CapturedInputFiles.Single(f => f.FileInfo.Name == "first.bin").IsSelected = true;
            screen.DeleteSelectedFiles();

            Assert.Equal("second.bin", Assert.Single(screen.CapturedInputFiles).FileInfo.Name);
            // The file left out of the list is still on disk, so the delete only removes listed,
            // selected files.
            Assert.Equal(new[] { "capturing.bin", "second.bin" },
                Directory.GetFiles(_app.Locations.CaptureInputDataFolder).Select(Path.GetFileName).OrderBy(n => n));
        }

        public void Dispose()
        {
            _message.Hide();
            // Every file in the folder is deleted, including any a test made, because the fixture
            // is shared across the collection.
            foreach (var file in Directory.GetFiles(_app.Locations.CaptureInputDataFolder))
            {
                File.Delete(file);
            }
        }
    }
}
