/*
 * Provides a debug screen for firing the app's notifications by hand: a toast, a user notification
 * with 0 to 3 action buttons, and a progress dialog. OnCreateView inflates the layout, and each
 * Init method finds its controls, makes the fragment the click listener of its send button and
 * fills its spinners. OnClick dispatches on the view id to the matching send method. That method
 * turns spinner positions back into values by indexing the same Enum.GetValues arrays that filled
 * the adapters, so both must keep the same order.
 */
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using GalaSoft.MvvmLight.Command;
using Mvvm.Core;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;
using System;
using System.Threading;

namespace Geode.Droid.Fragments
{
	public class DebugFragment : FragmentBase, View.IOnClickListener
	{
		SwitchCompat _progressHasCancelCommandSwitch;
		SwitchCompat _progressIndeterminantSwitch;
		EditText _progressStatus;
		SwitchCompat _progressTestDynamicStatusSwitch;
		EditText _toastCaption;
		EditText _toastMessage;
		Spinner _toastSeveritySpinner;
		Spinner _userNotificationActionsSpinner;
		EditText _userNotificationCaption;
		EditText _userNotificationMessage;
		Spinner _userNotificationPrioritySpinner;
		Spinner _userNotificationSeveritySpinner;
		protected override string Title { get; } = "Debug";

		/// <summary>
		/// These controls are read again each time SendProgressDialog runs.
		/// </summary>
		void InitProgressDialogConfig(View view)
		{
			Button btnSendProgressDialog = view.FindViewById<Button>(Resource.Id.debug_send_progress_dialog_button);
			btnSendProgressDialog.SetOnClickListener(this);

			_progressStatus = view.FindViewById<EditText>(Resource.Id.debug_progress_dialog_status);
			_progressIndeterminantSwitch = view.FindViewById<SwitchCompat>(Resource.Id.debug_progress_dialog_indeterminant);
			_progressHasCancelCommandSwitch = view.FindViewById<SwitchCompat>(Resource.Id.debug_progress_dialog_has_cancel);
			_progressTestDynamicStatusSwitch = view.FindViewById<SwitchCompat>(Resource.Id.debug_progress_dialog_test_dynamic_status);
		}

		void InitToastConfig(View view)
		{
			Button btnSendToast = view.FindViewById<Button>(Resource.Id.debug_sendToastButton);
			btnSendToast.SetOnClickListener(this);

			_toastCaption = view.FindViewById<EditText>(Resource.Id.debug_toast_Caption);
			_toastMessage = view.FindViewById<EditText>(Resource.Id.debug_toast_Message);

			_toastSeveritySpinner = view.FindViewById<Spinner>(Resource.Id.debug_toast_Severity);
			// The spinner lists the enum values in Enum.GetValues order. SendToast relies on this
			// to map the selected position back to a severity.
			NotificationSeverity[] toastSeverityValues
				= (NotificationSeverity[])Enum.GetValues(typeof(NotificationSeverity));
			_toastSeveritySpinner.Adapter = new ArrayAdapter<NotificationSeverity>(view.Context,
				Resource.Layout.Widget_Debug_Spinner_Item, toastSeverityValues);
		}

		void InitUserNotificationConfig(View view)
		{
			Button btnSendUserNotification = view.FindViewById<Button>(Resource.Id.debug_sendUserNotificationButton);
			btnSendUserNotification.SetOnClickListener(this);

			_userNotificationCaption = view.FindViewById<EditText>(Resource.Id.debug_userNotification_Caption);
			_userNotificationMessage = view.FindViewById<EditText>(Resource.Id.debug_userNotification_Message);

			_userNotificationSeveritySpinner = view.FindViewById<Spinner>(Resource.Id.debug_userNotification_Severity);
			NotificationSeverity[] userNotificationSeverityValues
				= (NotificationSeverity[])Enum.GetValues(typeof(NotificationSeverity));
			_userNotificationSeveritySpinner.Adapter = new ArrayAdapter<NotificationSeverity>(view.Context, Resource.Layout.Widget_Debug_Spinner_Item, userNotificationSeverityValues);

			_userNotificationPrioritySpinner = view.FindViewById<Spinner>(Resource.Id.debug_userNotification_Priority);
			NotificationPriority[] userNotificationPriorityValues
				= (NotificationPriority[])Enum.GetValues(typeof(NotificationPriority));
			_userNotificationPrioritySpinner.Adapter = new ArrayAdapter<NotificationPriority>(view.Context, Resource.Layout.Widget_Debug_Spinner_Item, userNotificationPriorityValues);

			_userNotificationActionsSpinner = view.FindViewById<Spinner>(Resource.Id.debug_userNotification_Actions);
			// Each item's value equals its position, so SendUserNotification uses
			// SelectedItemPosition directly as the number of actions.
			int[] actionAmount = { 0, 1, 2, 3 };
			_userNotificationActionsSpinner.Adapter = new ArrayAdapter<int>(view.Context, Resource.Layout.Widget_Debug_Spinner_Item, actionAmount);
		}

		public void OnClick(View v)
		{
			// The soft keyboard is hidden before any send, so it does not cover the notification
			// or dialog that appears.
			InputMethodManager imm = (InputMethodManager)v.Context.GetSystemService(Android.Content.Context.InputMethodService);
			imm.HideSoftInputFromWindow(v.WindowToken, 0);

			switch (v.Id)
			{
				case Resource.Id.debug_sendToastButton:
					SendToast();
					break;

				case Resource.Id.debug_sendUserNotificationButton:
					SendUserNotification();
					break;

				case Resource.Id.debug_send_progress_dialog_button:
					SendProgressDialog();
					break;
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.Utility_Debug_Container, container, false);

			InitToastConfig(view);

			InitUserNotificationConfig(view);

			InitProgressDialogConfig(view);

			return view;
		}

		/// <summary>
		/// A System.Threading.Timer fires at once and then every 20 ms on a pool thread, adding 1
		/// to Progress each time. It hides the dialog at 100, so an uncancelled run lasts about 100
		/// × 20 ms, or 2 seconds.
		/// </summary>
		void SendProgressDialog()
		{
			// The variable is declared before the cancel command so the command's lambda can
			// capture it. It is assigned before Show, so a cancel after the dialog appears finds
			// the timer to dispose.
			Timer progressTimer = null;
			ProgressMessage msg = new(_progressStatus.Text, true)
			{
				Indeterminant = _progressIndeterminantSwitch.Checked
			};

			if (_progressHasCancelCommandSwitch.Checked)
			{
				msg.CancelCommand = new RelayCommand(() =>
				{
					msg.Hide(true);
					ToastNotification.SendNormal("Cancelled Progress Dialog");
					progressTimer?.Dispose();
				}
				);
			}

			progressTimer = new Timer((stateInfo) =>
			{
				msg.Progress++;

				// With dynamic status on, an indeterminate dialog gains one dot per tick. A
				// determinate one shows the typed text plus a count, such as "Loading 42/100".
				if (_progressTestDynamicStatusSwitch.Checked)
				{
					if (msg.Indeterminant)
					{
						msg.Status += ".";
					}
					else
					{
						msg.Status = $"{_progressStatus.Text} {msg.Progress}/100";
					}
				}

				// Reaching 100 hides the dialog and disposes the timer, so ticks stop after
				// completion.
				if (msg.Progress >= 100)
				{
					msg.Hide();
					progressTimer?.Dispose();
				}
			}, null, 0, 20);

			((ScreenChangeMessage)msg).Show();
		}

		void SendToast()
		{
			NotificationSeverity[] toastSeverityValues
				= (NotificationSeverity[])Enum.GetValues(typeof(NotificationSeverity));
			// The selected position indexes the same value array that filled the spinner in
			// InitToastConfig.
			NotificationSeverity severity = toastSeverityValues[_toastSeveritySpinner.SelectedItemPosition];

			ToastNotification.Send(_toastMessage.Text, _toastCaption.Text, severity);
		}

		void SendUserNotification()
		{
			NotificationSeverity[] userNotificationSeverityValues
				= (NotificationSeverity[])Enum.GetValues(typeof(NotificationSeverity));
			NotificationSeverity severity = userNotificationSeverityValues[_userNotificationSeveritySpinner.SelectedItemPosition];

			NotificationPriority[] userNotificationPriorityValues
				= (NotificationPriority[])Enum.GetValues(typeof(NotificationPriority));
			NotificationPriority priority = userNotificationPriorityValues[_userNotificationPrioritySpinner.SelectedItemPosition];

			// Each action gets its own buttonText inside the loop, so tapping it toasts that
			// button's label. For example, position 2 gives "Action 1" and "Action 2".
			int amountOfActions = _userNotificationActionsSpinner.SelectedItemPosition;
			UserNotificationAction[] actions = new UserNotificationAction[amountOfActions];
			for (int i = 0; i < amountOfActions; i++)
			{
				string buttonText = $"Action {i + 1}";
				actions[i] = UserNotificationAction.ForAction(
					() => { ToastNotification.SendNormal("Tapped " + buttonText); },
					buttonText
				);
			}

			UserNotification.Send(_userNotificationMessage.Text, _userNotificationCaption.Text, severity, priority, actions);
		}
	}
}
