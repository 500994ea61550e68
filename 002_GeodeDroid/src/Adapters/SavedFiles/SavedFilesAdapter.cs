/*
 * Lists saved files in a RecyclerView: captured input files first, then exported point files, both
 * read from the view model. Each holder receives callbacks to open, share or delete its file.
 * Delete first shows a confirmation dialog. Only the positive button marks the file selected, asks
 * the view model to delete selected files, and then reloads the whole list through UpdateItems.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.Content;
using Geode.Core.ViewModel;
using Geode.Droid.Resources.Views;
using Geode.Droid.Utilities;
using Java.IO;

using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace Geode.Droid.Adapters.SavedFiles
{
    public class SavedFilesAdapter : RecyclerView.Adapter
    {
        private readonly Context _context;
        private readonly List<CapturedDataFiles> _savedFiles;
        private readonly CapturedInputDataViewModel _viewModel;

        public SavedFilesAdapter(Context context, CapturedInputDataViewModel viewModel)
        {
            _context = context;
            _viewModel = viewModel;
            _savedFiles = new List<CapturedDataFiles>();

            UpdateItems();
        }

        public override int ItemCount => _savedFiles.Count;

        /// <summary>
        /// Flagging the file as selected is what targets it for DeleteSelectedFiles. The reload
        /// afterwards makes the rows reflect the view model's lists after deletion.
        /// </summary>
        private void DeleteFile(CapturedDataFiles file)
        {
            file.IsSelected = true;
            _viewModel.DeleteSelectedFiles();
            UpdateItems();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is SavedFilesViewHolder filesViewHolder)
            {
                filesViewHolder.SetUpView(_savedFiles[position]);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.view_saved_file, parent, false);
            return new SavedFilesViewHolder(view, OpenFile, ShowDeleteFilePrompt, ShareFile);
        }

        private void OpenFile(CapturedDataFiles file)
        {
            IntentUtilities.OpenTextFile(_context, file.FileInfo.FullName);
        }

        private void ShareFile(CapturedDataFiles file)
        {
            IntentUtilities.ShareTextFile(_context, file.FileInfo.FullName);
        }

        /// <summary>
        /// Deleting is reached only through this dialog's positive button. The negative button just
        /// dismisses the dialog.
        /// </summary>
        private void ShowDeleteFilePrompt(CapturedDataFiles file)
        {
            var deleteFileAlert = new AlertDialog.Builder(_context)
                .SetTitle(_context.GetString(Resource.String.DeleteFileAlertTitle))
                .SetMessage(_context.GetString(Resource.String.DeleteFileAlertMessage))
                .SetPositiveButton(_context.GetString(Resource.String.YesMessageAlertAction), (sender, args) =>
                {
                    DeleteFile(file);
                })
                .SetNegativeButton(_context.GetString(Resource.String.CancelActionMessageAlert), (sender, args) =>
                {
                    ((IDialogInterface)sender).Dismiss();
                })
                .Create();
            deleteFileAlert.Show();

        }

        /// <summary>
        /// Rebuilds the list from scratch on each call, with captured input files followed by
        /// exported point files. It then refreshes every row, since positions may all have changed.
        /// </summary>
        private void UpdateItems()
        {
            _savedFiles.Clear();
            _savedFiles.AddRange(_viewModel.CapturedInputFiles);
            _savedFiles.AddRange(_viewModel.ExportedPointFiles);
            NotifyDataSetChanged();
        }
    }
}
