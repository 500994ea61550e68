// Part of the plain stand-in for Android, which can't be had here: a dialog, a small window over an activity. No
// drawing: Dialog.Shown is the stand-in's record of the screen, the dialogs showing now. A user's back press on a
// dialog is OnBackPressed; it cancels a cancelable dialog.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private static readonly List<Dialog> ShownDialogs = new List<Dialog>();

        private bool _created;
        private bool _cancelable = true;
        private View _content;

        public Dialog(Context context)
        {
            Context = context;
            Window = new Window(() => _content);
        }

        /// <summary>
        /// Raised when the dialog is cancelled, before it is dismissed.
        /// </summary>
        public event EventHandler CancelEvent;

        /// <summary>
        /// Raised when the dialog is dismissed.
        /// </summary>
        public event EventHandler DismissEvent;

        /// <summary>
        /// Gets the dialogs showing now, the one shown last at the end.
        /// </summary>
        public static IReadOnlyList<Dialog> Shown
        {
            get
            {
                lock (ShownDialogs)
                {
                    return ShownDialogs.ToArray();
                }
            }
        }

        public Context Context { get; }

        public bool IsShowing { get; private set; }

        /// <summary>
        /// Gets the dialog's window, whose decor view holds what the dialog shows.
        /// </summary>
        public Window Window { get; }

        /// <summary>
        /// Shows the dialog; the first time, OnCreate builds it.
        /// </summary>
        public virtual void Show()
        {
            if (IsShowing)
            {
                return;
            }

            if (!_created)
            {
                _created = true;
                OnCreate(null);
            }

            IsShowing = true;
            lock (ShownDialogs)
            {
                ShownDialogs.Add(this);
            }

            _content?.DispatchAttachedToWindow();
        }

        /// <summary>
        /// Takes the dialog off the screen; does nothing when it is not showing.
        /// </summary>
        public virtual void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }

            IsShowing = false;
            lock (ShownDialogs)
            {
                ShownDialogs.Remove(this);
            }

            if (_content != null && _content.IsAttachedToWindow)
            {
                _content.DispatchDetachedFromWindow();
            }

            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Cancels the dialog: tells the cancel listeners, then dismisses it.
        /// </summary>
        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <summary>
        /// Called when the user presses back while the dialog shows; cancels it if it is cancelable.
        /// </summary>
        public virtual void OnBackPressed()
        {
            if (_cancelable)
            {
                Cancel();
            }
        }

        public void SetCancelable(bool flag)
        {
            _cancelable = flag;
        }

        /// <summary>
        /// Sets whether a touch outside the dialog cancels it; the stand-in has no touches outside a dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public void SetContentView(View view)
        {
            _content = view;
        }

        /// <summary>
        /// Finds the view with the id in the dialog's content; null when there is none or it is of another type.
        /// </summary>
        public T FindViewById<T>(int id) where T : View => _content?.FindViewById<T>(id);

        /// <summary>
        /// Builds the dialog; called when it is first shown.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }
    }
}
