/*
 * Screen-change request for a file picker dialog that hands back the chosen path. The view model
 * is loaded before the base show step, so the filter is in place when the dialog appears. A pick
 * runs the supplied callback and then raises FilePicked; a cancel raises only Cancelled. The
 * dialog has no animation and blocks back navigation.
 */
using System;

using Geode.Core.Model;

using Mvvm.Core;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;

namespace Geode.Core.ViewModel
{
    public class FilePickerMessage : ScreenChangeMessage<FilePickerViewModel>
    {
        #region Constructors
        /// <summary>
        /// The filter and priority are optional; a null filter is passed on to the view model as it
        /// is.
        /// </summary>
        public FilePickerMessage(Action<string> action, string filter = null, NotificationPriority priority = default) :
            base(ViewContext.CleanOnMain)
        {
            Action = action;
            Filter = filter;
            Priority = priority;

            Type = ScreenRequestType.Dialog;
            IsBackPrevented = true;
            Animation = AnimationType.None;
        }

        #endregion

        #region Public Properties

        public Action<string> Action { get; }

        public string Filter { get; set; }


        #endregion

        protected override void OnShow(IViewNavigation viewHost, GalaSoft.MvvmLight.ViewModelBase viewModel, bool isReshow)
        {
            // OnLoad runs before base.OnShow, unlike the other screen messages here, so the filter
            // and message are set in the view model first.
            ViewModel.OnLoad(this);

            
            
            base.OnShow(viewHost, viewModel, isReshow);
        }

        public event EventHandler<EventArgs> Cancelled; 

        public event EventHandler<FilePickedEventArgs> FilePicked;

        public void RaiseCancel()
        {
            Cancelled?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseFilePicked(string file)
        {
            // The callback runs before the FilePicked event handlers, and both get the same path.
            Action?.Invoke(file);
            FilePicked?.Invoke(this, new FilePickedEventArgs(file));
        }

        /// <summary>
        /// Creates a message with the default priority, shows it and returns it so the caller can
        /// subscribe to its events.
        /// </summary>
        public static FilePickerMessage Show(Action<string> action, string filter = null)
        {
            var message = new FilePickerMessage(action, filter);
            message.Show();
            return message;
        }
    }

    public class FilePickedEventArgs : EventArgs
    {
        public FilePickedEventArgs(string file)
        {
            File = file;
        }

        public string File { get; set; }
    }
}
