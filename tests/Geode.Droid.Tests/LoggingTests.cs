/*
 * LogText reads the whole log file while the app still has it open. The test notes the file's
 * length, opens the app settings screen and returns home. It then checks the text written since
 * then: the hide request, and a debug line for the show request in the timestamped format.
 */
using System.IO;
using GARRINIX.Tests.Helpers;
using Geode.Droid.Fragments;
using Geode.Droid.Tests.Helpers;
using Xunit;

namespace Geode.Droid.Tests
{
    /// <summary>
    /// Logging: what the app logs reaches its log file.
    /// </summary>
    [Collection(DroidAppCollection.Name)]
    public class LoggingTests
    {
        private readonly DroidApp _app;

        public LoggingTests(DroidApp app)
        {
            _app = app;
            _app.GoHome();
        }

        /// <summary>
        /// The log file's text, read beside the app's writer.
        /// </summary>
        private static string LogText()
        {
            // FileShare.ReadWrite lets the file open while the app's writer still has it open for
            // writing.
            using var stream = new FileStream(Path.Combine(DroidLocations.LogsFolder, DroidLocations.LogFileName),
                FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new StreamReader(stream).ReadToEnd();
        }

        [Fact]
        public void OpeningAndLeavingAScreen_IsWrittenToTheLogFile()
        {
            // Only text after this offset is checked, so entries written earlier cannot satisfy
            // the test.
            var start = LogText().Length;

            _app.ChooseFromHome("App settings");
            _app.WaitForScreen<AppSettingsFragment>();
            _app.GoHome();

            // The test waits for the hide request, logged on leaving the screen, before checking
            // for the show line.
            Assert.True(Poll.Until(() => LogText().Substring(start).Contains("Received hide view request for AppSettingsMessage")));
            var written = LogText().Substring(start);
            // Each line has a date, a time to milliseconds, a UTC offset and then the [DBG] level.
            Assert.Matches(@"\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} [+-]\d\d:\d\d \[DBG\] Received show view request for AppSettingsMessage", written);
        }
    }
}
