/*
 * Displays one saved file's name and last write time, and routes row clicks and popup menu choices
 * to the adapter's callbacks.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Resources.Views;

namespace Geode.Droid.Adapters.SavedFiles
{
    public class SavedFilesViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Set by SetUpView. The handlers registered once in the constructor read this field when
        /// clicked, so a recycled holder acts on whatever file it is currently bound to.
        /// </summary>
        private CapturedDataFiles _file;

        public SavedFilesViewHolder(View itemView, Action<CapturedDataFiles> openFile,
                                    Action<CapturedDataFiles> deleteFile, Action<CapturedDataFiles> shareFile) : base(
            itemView)
        {
            itemView.Click += delegate {
                openFile(_file);
            };

            var menuButton = ItemView.FindViewById<ImageButton>(Resource.Id.buttonSavedFileMenu);
            // A new popup menu and listener are built on each press of the menu button.
            menuButton.Click += delegate {
                var popupMenu = new PopupMenu(ItemView.Context, menuButton);
                popupMenu.Inflate(Resource.Menu.saved_files_options_menu);
                popupMenu.SetOnMenuItemClickListener(new SavedFileMenuItemClickListener(
                                                         () => deleteFile(_file),
                                                         () => shareFile(_file)));
                popupMenu.Show();
            };
        }

        public void SetUpView(CapturedDataFiles file)
        {
            _file = file;

            ItemView.FindViewById<TextView>(Resource.Id.textSavedFileName).Text = _file.FileInfo.Name;
            // The timestamp is formatted with DateTime.ToString's default format for the current
            // culture.
            ItemView.FindViewById<TextView>(Resource.Id.textSavedFileCreationDate).Text =
                _file.FileInfo.LastWriteTime.ToString();
        }
    }
}
