/*
 * Maps the saved-file popup menu's delete and share entries to the two actions given at
 * construction.
 */
using System;
using Android.Views;
using Android.Widget;
using Geode.Droid.Resources.Views;
using Java.Lang;

namespace Geode.Droid.Adapters.SavedFiles
{
    public class SavedFileMenuItemClickListener : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener
    {
        private readonly Action _deleteFile;
        private readonly Action _shareFile;

        public SavedFileMenuItemClickListener(Action deleteFile, Action shareFile)
        {
            _deleteFile = deleteFile;
            _shareFile = shareFile;
        }

        /// <summary>
        /// Returns true only for the two known menu ids. Any other id returns false, so the menu
        /// click counts as not handled.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.MenuActionDeleteFile:
                    _deleteFile();
                    break;

                case Resource.Id.MenuActionShareFile:
                    _shareFile();
                    break;

                default:
                    return false;
            }

            return true;
        }
    }
}
