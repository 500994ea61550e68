// Part of the plain stand-in for Android, which can't be had here: a fragment shown as a dialog. Show adds it through a
// transaction; when its view would be made, OnCreateDialog gives its dialog (by default a plain one holding what
// OnCreateView gives), which shows when the fragment starts. A cancelled dialog calls OnCancel; a dismissed one (by a
// button, a cancel or Dismiss) removes the fragment, which destroys its view and itself.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class DialogFragment : Fragment
    {
        private bool _cancelable = true;
        private bool _dismissed;

        /// <summary>
        /// Gets or sets whether the user can cancel the dialog (back); applied to the dialog when it is made.
        /// </summary>
        public bool Cancelable
        {
            get => _cancelable;
            set
            {
                _cancelable = value;
                Dialog?.SetCancelable(value);
            }
        }

        /// <summary>
        /// Gets the fragment's dialog while it has a view.
        /// </summary>
        public Dialog Dialog { get; private set; }

        /// <summary>
        /// Gives the fragment's dialog; by default a plain dialog.
        /// </summary>
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Dialog(Context);
        }

        /// <summary>
        /// Called when the dialog is cancelled.
        /// </summary>
        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        public void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public int Show(FragmentTransaction transaction, string tag)
        {
            _dismissed = false;
            return transaction.Add(this, tag).Commit();
        }

        /// <summary>
        /// Dismisses the dialog and removes the fragment, later on the main thread.
        /// </summary>
        public virtual void Dismiss()
        {
            if (_dismissed)
            {
                return;
            }

            _dismissed = true;
            Dialog?.Dismiss();
            Manager?.BeginTransaction().Remove(this).Commit();
        }

        public virtual void DismissAllowingStateLoss() => Dismiss();

        internal override void PerformCreateView()
        {
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(_cancelable);
            Dialog.CancelEvent += OnDialogCancel;
            Dialog.DismissEvent += OnDialogDismiss;
            View = OnCreateView(LayoutInflater.From(Activity), null, null);
            if (View != null)
            {
                Dialog.SetContentView(View);
                OnViewCreated(View, null);
            }
        }

        internal override void PerformStart()
        {
            base.PerformStart();
            Dialog.Show();
        }

        internal override void PerformDestroyView()
        {
            _dismissed = true;
            Dialog.CancelEvent -= OnDialogCancel;
            Dialog.DismissEvent -= OnDialogDismiss;
            Dialog.Dismiss();
            base.PerformDestroyView();
            Dialog = null;
        }

        private void OnDialogCancel(object sender, EventArgs e) => OnCancel((IDialogInterface)sender);

        private void OnDialogDismiss(object sender, EventArgs e) => Dismiss();
    }
}
