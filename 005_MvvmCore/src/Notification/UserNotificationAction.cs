using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace Mvvm.Core.Notification
{
    /// <summary>
    /// Instances of this class are attached to a notification. They describe to the notification views
    /// the actions that a user can take in response to a notification. A UserNotificationAction has a command property of ICommand type
    /// and a message.
    /// </summary>
    public class UserNotificationAction
    {
        private readonly ICommand _action;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserNotificationAction"/> class using a command and an associated
        /// message.
        /// </summary>
        public UserNotificationAction(ICommand action, string actionMessage)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            _action = action;

            ActionMessage = actionMessage;

            // The wrapper raises CommandExecuted only after the inner command returns; if Execute
            // throws, the event is not raised.
            Action = new RelayCommand(() =>
                                          {
                                              _action.Execute(null);
                                              RaiseCommandExecuted();
                                          },
                                      () => _action.CanExecute(null));
        }

        /// <summary>
        /// Occurs when the command this action wraps has finished executing.
        /// </summary>
        public event EventHandler CommandExecuted;

        /// <summary>
        /// Gets the action command.
        /// </summary>
        /// <value>
        /// The action command.
        /// </value>
        public ICommand Action { get; private set; }

        /// <summary>
        /// Gets the action message.
        /// </summary>
        /// <value>
        /// The action message.
        /// </value>
        public string ActionMessage { get; private set; }

        /// <summary>
        /// Fors the action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public static UserNotificationAction ForAction(Action action, string message)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // Uses StrongRelayCommand, so the delegate is kept by a strong reference while the
            // action exists.
            return new UserNotificationAction(new StrongRelayCommand(action), message);
        }

        /// <summary>
        /// Fors the action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="canExecute">The can execute.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public static UserNotificationAction ForAction(Action action, Func<bool> canExecute, string message)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            return new UserNotificationAction(new StrongRelayCommand(action, canExecute), message);
        }

        /// <summary>
        /// Fors the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public static UserNotificationAction ForCommand(ICommand command, string message)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            return new UserNotificationAction(command, message);
        }

        /// <summary>
        /// Create an action that does nothing.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public static UserNotificationAction NoOp(string message)
        {
            // The inner command's canExecute is false, but the wrapper's execute path never checks
            // it, so choosing this action still raises CommandExecuted.
            return new UserNotificationAction(new RelayCommand(() => { }, false), message);
        }

        /// <summary>
        /// Raises the command executed.
        /// </summary>
        private void RaiseCommandExecuted()
        {
            EventHandler handler = CommandExecuted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
