/*
 * Lists the files in the capture-input and export folders so the user can select and delete them.
 * OnLoad rebuilds both lists from disk, using the folders and the excluded file name carried by
 * the message, and deleting reloads through that same message. CapturedDataFiles wraps each file
 * with a selection flag and a size label.
 */
using Geode.Core.Model.Input;
using GalaSoft.MvvmLight;
using SELVEREN.Common;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using Mvvm.Core.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using System.Linq;

namespace Geode.Core.ViewModel
{
    public class CapturedInputDataViewModel : ScreenViewModel<CapturedInputDataMessage>
    {
        private readonly IApplication _application;
        private readonly ILogger _logger;
        private readonly IGnssReceiverHost _receiverHost;
        private ICommand _deleteSelectedFilesCommand;

        public CapturedInputDataViewModel(IGnssReceiverHost receiverHost, IApplication application, ILogger logger)
        {
            _receiverHost = receiverHost;
            _application = application;
            _logger = logger;
        }


        public CapturedInputDataMessage Message { get; private set; }

        public ObservableCollection<CapturedDataFiles> CapturedInputFiles { get; set; } =
            new ObservableCollection<CapturedDataFiles>();

        public ObservableCollection<CapturedDataFiles> ExportedPointFiles { get; set; } =
            new ObservableCollection<CapturedDataFiles>();

        /// <summary>
        /// OnLoad must have run first, since the reload reuses its stored message; only entries
        /// with IsSelected set are deleted.
        /// </summary>
        public void DeleteSelectedFiles()
        {
            CapturedInputFiles.Where(x => x.IsSelected).ForEach(x => File.Delete(x.FileInfo.FullName));
            ExportedPointFiles.Where(x => x.IsSelected).ForEach(x => File.Delete(x.FileInfo.FullName));
            OnLoad(Message);
        }

        public override void OnLoad(CapturedInputDataMessage message)
        {
            Message = message;
            CapturedInputFiles.Clear();
            ExportedPointFiles.Clear();

            // Missing folders are created so the listing below finds them and shows empty lists
            // instead of failing.
            if (!Directory.Exists(Message.Locations.CaptureInputDataFolder))
            {
                Directory.CreateDirectory(Message.Locations.CaptureInputDataFolder);
            }

            if (!Directory.Exists(Message.Locations.ExportFilesFolder))
            {
                Directory.CreateDirectory(Message.Locations.ExportFilesFolder);
            }

            var capturedData = new DirectoryInfo(Message.Locations.CaptureInputDataFolder);
            
            // The exclusion compares bare file names, not full paths, and applies only to the
            // capture folder.
            capturedData.GetFiles().Where(x => x.Name != Message.ExcludeFileName)
                .ForEach(x => CapturedInputFiles.Add(new CapturedDataFiles(x)));

            var exportedFiles = new DirectoryInfo(Message.Locations.ExportFilesFolder);

            exportedFiles.GetFiles().ForEach(x => ExportedPointFiles.Add(new CapturedDataFiles(x)));
        }
    }

    public class CapturedDataFiles : ViewModelBase
    {
        private static readonly string[] suffixes = {"KB", "MB", "GB", "TB", "PB"};

        public CapturedDataFiles(FileInfo fileInfo)
        {
            FileInfo = fileInfo;
            IsSelected = false;
        }

        public FileInfo FileInfo { get; }

        public string FileSizeFormatted => FormatSize(FileInfo.Length);

        public bool IsSelected { get; set; }

        public static string FormatSize(long bytes)
        {
            // Starts in KB and moves up one unit while the next unit would round to 9 or more. For
            // example, 5,000,000 bytes is 4,882.8 KB, which is 4.77 MB and rounds to 5, so the
            // result is "4,883 KB". 20,000,000 bytes gives 19.07 MB, shown as "19 MB".
            var totalSize = (decimal) bytes / 1024;
            var index = 0;
            while (Math.Round(totalSize / 1024) >= 9)
            {
                totalSize = totalSize / 1024;
                index++;
            }

            return $"{totalSize:n0} {suffixes[index]}";
        }
    }
}
