using System;
using System.IO;
using Geode.Core.Model;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: the app's folders (<see cref="ILocations"/>, which the platform gives in the
    /// app) under a new temporary folder, deleted on dispose.
    /// </summary>
    public sealed class TestLocations : ILocations, IDisposable
    {
        /// <summary>
        /// The temporary folder holding the others.
        /// </summary>
        private readonly string _root;

        public TestLocations()
        {
            _root = Path.Combine(Path.GetTempPath(), "GeodeCoreTests-" + Guid.NewGuid().ToString("N"));
            CaptureInputDataFolder = Directory.CreateDirectory(Path.Combine(_root, "Capture")).FullName;
            ExportFilesFolder = Directory.CreateDirectory(Path.Combine(_root, "Export")).FullName;
            LocalAppDataFolder = Directory.CreateDirectory(Path.Combine(_root, "Local")).FullName;
            SharedAppDataFolder = Directory.CreateDirectory(Path.Combine(_root, "Shared")).FullName;
        }

        public string CaptureInputDataFolder { get; }

        public string ExportFilesFolder { get; }

        public string LocalAppDataFolder { get; }

        public string SharedAppDataFolder { get; }

        public void Dispose()
        {
            try
            {
                Directory.Delete(_root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
