/*
 * Presents a UserNotification as an alert dialog whose buttons run the notification's actions. Up
 * to three actions are mapped, in list order, to the positive, negative and neutral buttons; with
 * no actions, a single OK button just closes the dialog. Each action button logs the choice,
 * executes the action's command and dismisses the notification. Creating the dialog also logs the
 * message at debug level, with its severity in upper case.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;

using AndroidX.Fragment.App;

using SELVEREN.Common.Logging;

using Mvvm.Core.Notification;

using CoreResources = Geode.Core.Properties.Resources;

namespace Geode.Droid.Fragments.Dialogs;

public class UserNotificationDialogFragment : DialogFragmentBase
{
    public const string FragmentTag = "user_notification_dialog";

    private readonly ILogger _logger;
    private readonly UserNotification _userNotification;

    /// <summary>
    /// Leaves both fields null; OnCreateDialog then dismisses the fragment instead of building a
    /// dialog.
    /// </summary>
    public UserNotificationDialogFragment()
    {
    }

    public UserNotificationDialogFragment(UserNotification userNotification, ILogger logger)
    {
        // Checked up front because an alert dialog has only three button slots, so a fourth action
        // would have no button.
        if (userNotification.Actions is not null && userNotification.Actions.Count > 3)
        {
            throw new NotSupportedException("User notifications with more than 3 actions are not supported");
        }
        _userNotification = userNotification;
        _logger = logger;
    }

    private EventHandler<DialogClickEventArgs> GetButtonClickedHandler(UserNotificationAction action)
    {
        return new EventHandler<DialogClickEventArgs>((_, _) =>
        {
            // The log entry is written before the action runs, so the choice is recorded even if
            // the action throws.
            _logger.Info($"User selected '{action.ActionMessage}' on message '{_userNotification.Message}'");
            action.Action.Execute(null);
            _userNotification.Dismiss();
        });
    }

    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        if (_userNotification == null)
        {
            DismissAllowingStateLoss();
            return base.OnCreateDialog(savedInstanceState);
        }

        AlertDialog.Builder builder = new(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);

        builder.SetTitle(_userNotification.Caption);
        builder.SetMessage(_userNotification.Message);

        if (_userNotification.Actions is null || _userNotification.Actions.Count == 0)
        {
            builder.SetPositiveButton(CoreResources.OK, (_, _) =>
            {
                // Do nothing
            });
        }
        else
        {
            // For example, two actions give a positive button for the first and a negative one for
            // the second, with no neutral button.
            if (_userNotification.Actions.Count >= 1)
            {
                UserNotificationAction action1 = _userNotification.Actions[0];
                builder.SetPositiveButton(action1.ActionMessage, GetButtonClickedHandler(action1));
            }
            if (_userNotification.Actions.Count >= 2)
            {
                UserNotificationAction action2 = _userNotification.Actions[1];
                builder.SetNegativeButton(action2.ActionMessage, GetButtonClickedHandler(action2));
            }
            if (_userNotification.Actions.Count == 3)
            {
                UserNotificationAction action3 = _userNotification.Actions[2];
                builder.SetNeutralButton(action3.ActionMessage, GetButtonClickedHandler(action3));
            }
        }

        // The severity name is upper-cased and placed after "USER ", followed by the message text.
        _logger.Debug("USER " + _userNotification.Severity.ToString().ToUpperInvariant() + ": " + _userNotification.Message);

        return builder.Create();
    }
}
