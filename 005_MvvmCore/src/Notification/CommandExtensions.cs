/*
 * Wraps an ICommand and its button text into a UserNotificationAction, and throws
 * ArgumentNullException for a null command before anything is built.
 */
using System;
using System.Windows.Input;

namespace Mvvm.Core.Notification
{
    public
        static class CommandExtensions
    {

        public static UserNotificationAction ToNotificationAction(this ICommand command, string actionMessage)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            return new UserNotificationAction(command, actionMessage);
        }


    }
}
