using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mvvm.Core.Notification
{
    /// <summary>
    /// Notification that offers the user response actions; without actions supplied it shows a
    /// single "Ok" no-op action.
    /// </summary>
    public class UserNotification : Notification
    {
        /// <summary>
        /// Processing will be set to true when an action is chosen that contains an asynchronous command and that command is in the process of executing.
        /// </summary>
        private bool _processing;

        /// <summary>
        /// Caller-supplied actions; when this list is empty, Actions returns the default list
        /// instead.
        /// </summary>
        private readonly List<UserNotificationAction> _actions = new List<UserNotificationAction>();
        /// <summary>
        /// Each instance gets its own default "Ok" action, so subscribing to it affects only this
        /// notification.
        /// </summary>
        private readonly List<UserNotificationAction> _defaultActions = new List<UserNotificationAction>
                                                                            {UserNotificationAction.NoOp("Ok")};

        /// <summary>
        /// Initializes a new instance of the <see cref="UserNotification"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="severity">The severity.</param>
        public UserNotification(string message, string caption, NotificationSeverity severity, NotificationPriority priority)
            : base(message, caption, severity, priority)
        {
            // Hooks the default "Ok" action so choosing it still runs the post-execution handling.
            AttachDefaultCommands();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserNotification"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="severity">The severity.</param>
        public UserNotification(string message,
                                string caption,
                                NotificationSeverity severity,
                                NotificationPriority priority,
                                string checkboxMessage = null,
                                params UserNotificationAction[] actions)
            : base(message, caption, severity, priority)
        {
            CheckBoxMessage = checkboxMessage;
            // A null or empty actions array uses the default "Ok" action.
            if (actions == null || actions.Length == 0)
            {
                AttachDefaultCommands();
            }
            else
            {
                SetUserActions(actions);
            }
        }

        /// <summary>
        /// Backward compatibility.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="caption"></param>
        /// <param name="severity"></param>
        public UserNotification(string message, string caption, NotificationSeverity severity)
            : base(message, caption, severity)
        {
            AttachDefaultCommands();
        }

        public ReadOnlyCollection<UserNotificationAction> Actions
        {
            // A new wrapper is built on every get; it is a live view over the list, not a
            // snapshot.
            get { return _actions.Count > 0 ? new ReadOnlyCollection<UserNotificationAction>(_actions) : new ReadOnlyCollection<UserNotificationAction>(_defaultActions); }
        }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is processing an asynchronous command. Intended to allow view
        /// models to display an indicator of "work" until processing is complete.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if processing; otherwise, <c>false</c>.
        /// </value>
        public bool Processing
        {
            get
            {
                return _processing;
            }
            set
            {
                _processing = value;
                // Raises Changed on every set, even if the value is unchanged, so views can show
                // or hide a busy indicator.
                RaiseChanged();
            }
        }

        /// <summary>
        /// Current checkbox messages for the notification
        /// </summary>
        public string CheckBoxMessage { get; set; }

        /// <summary>
        /// Will be true if the user has selected and action from the list given for this notification
        /// and the checkbox is checked.
        /// </summary>
        public bool CheckBoxIsChecked { get; set; }

        #region Public Instance Methods

        /// <summary>
        /// Attaches the default commands to the actions if none have been given by the caller.
        /// </summary>
        private void AttachDefaultCommands()
        {
            // Subscribes each time it is called; it runs once per constructor, so the handler is
            // attached a single time.
            _defaultActions[0].CommandExecuted += WhenCommandExecutes;
        }



        #endregion

        #region Sending Notifications


        /// <summary>
        /// Send a notification.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="severity">The severity.</param>
        /// <param name="priority">The priority.</param>
        /// <param name="actions">The actions.</param>
        /// <returns></returns>
        public static UserNotification Send(string message, string caption, NotificationSeverity severity, NotificationPriority priority, params UserNotificationAction[] actions)
        {
            // This constructor attaches the default action; SetUserActions then replaces the list,
            // and a null array throws there.
            var notification = new UserNotification(message, caption, severity, priority);
            notification.SetUserActions(actions);
            notification.Send();
            return notification;
        }

        /// <summary>
        /// Send an error notification.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="actions">Actions that you want the user to be able to choose to respond with</param>
        public static UserNotification SendError(string message, string caption, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Error, NotificationPriority.Normal, actions);
        }

        /// <summary>
        /// Send an error notificaiton.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="priority">Priority of the notification</param>
        /// <param name="actions">Actions that user can choose to respond with</param>
        /// <returns></returns>
        public static UserNotification SendError(string message, string caption, NotificationPriority priority, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Error, priority, actions);
        }


        /// <summary>
        /// Send an error notificaiton.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="action">Action that the Ok button will invoke</param>
        /// <param name="buttonText">Optionally supply the text for Ok - 'Ok' is the default.</param>
        /// <returns></returns>
        public static UserNotification SendError(string message, string caption, Action action, string buttonText = null)
        {
            // Wraps a plain delegate as the only action; buttonText defaults to "Ok" and a null
            // action throws in ForAction.
            return SendError(message, caption, UserNotificationAction.ForAction(action, buttonText ?? "Ok"));
        }

        /// <summary>
        /// Send a normal notificaiton.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="actions">Actions that you want the user to be able to choose to respond with</param>
        /// <returns></returns>
        public static UserNotification SendNormal(string message, string caption, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Normal, NotificationPriority.Normal, actions);
        }

        /// <summary>
        /// Send a normal notificaiton.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="priority">Priority of the notification</param>
        /// <param name="actions">Actions that user can choose to respond with</param>
        /// <returns></returns>
        public static UserNotification SendNormal(string message, string caption, NotificationPriority priority, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Normal, priority, actions);
        }


        /// <summary>
        /// Send a normal notificaiton.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="action">Action that the Ok button will invoke</param>
        /// <param name="buttonText">Optionally supply the text for Ok - 'Ok' is the default.</param>
        /// <returns></returns>
        public static UserNotification SendNormal(string message, string caption, Action action, string buttonText = null)
        {
            return SendNormal(message, caption, UserNotificationAction.ForAction(action, buttonText ?? "Ok"));
        }


        /// <summary>
        /// Send a success notificaiton.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="actions">Actions that you want the user to be able to choose to respond with</param>
        public static UserNotification SendSuccess(string message, string caption, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Success, NotificationPriority.Normal, actions);
        }



        /// <summary>
        /// Send a success notificaiton.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="action">Action that the Ok button will invoke</param>
        /// <param name="buttonText">Optionally supply the text for Ok - 'Ok' is the default.</param>
        /// <returns></returns>
        public static UserNotification SendSuccess(string message, string caption, Action action, string buttonText = null)
        {
            return SendSuccess(message, caption, UserNotificationAction.ForAction(action, buttonText ?? "Ok"));
        }

        /// <summary>
        /// Send a success notificaiton.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="priority">Priority of the notification</param>
        /// <param name="actions">Actions that user can choose to respond with</param>
        /// <returns></returns>
        public static UserNotification SendSuccess(string message, string caption, NotificationPriority priority, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Success, priority, actions);
        }

        /// <summary>
        /// Send a warning notificaiton.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="actions">Actions that you want the user to be able to choose to respond with</param>
        public static UserNotification SendWarning(string message, string caption, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Warning, NotificationPriority.Normal, actions);
        }

        /// <summary>
        /// Send a warning notificaiton.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="priority">Priority of the notification</param>
        /// <param name="actions">Actions that user can choose to respond with</param>
        /// <returns></returns>
        public static UserNotification SendWarning(string message, string caption, NotificationPriority priority, params UserNotificationAction[] actions)
        {
            return Send(message, caption, NotificationSeverity.Warning, priority, actions);
        }

        public static UserNotification SendWarning(string message, string caption, Action action, string buttonText = null)
        {
            return SendWarning(message, caption, UserNotificationAction.ForAction(action, buttonText ?? "Ok"));
        }

        #endregion

        public override void Send()
        {
            NotificationHub.SendNotification(this);
        }

        /// <summary>
        /// Clears the actions. Detaches command executed events.
        /// </summary>
        public void ClearActions()
        {
            foreach (UserNotificationAction action in _actions)
            {
                action.CommandExecuted -= WhenCommandExecutes;
            }
            _actions.Clear();
        }

        /// <summary>
        /// Sets the actions the user may take in response to this notification.
        /// </summary>
        /// <param name="actions">The actions.</param>
        public void SetUserActions(params UserNotificationAction[] actions)
        {
            if (actions == null)
            {
                // A params call with no arguments passes an empty array, not null; only an
                // explicit null throws.
                throw new ArgumentNullException("actions");
            }
            ClearActions();
            foreach (UserNotificationAction action in actions)
            {
                // A null element throws a NullReferenceException here after earlier elements have
                // already been added.
                action.CommandExecuted += WhenCommandExecutes;
                _actions.Add(action);
            }
            RaiseChanged();
        }

        /// <summary>
        /// Sets IsDismissed to true after command execution. Override to change this default behavior.
        /// </summary>
        protected virtual void HandlePostCommandExecution()
        {
            IsDismissed = true;
        }

        /// <summary>
        /// Fires when a user notification action has executed. Invokes the HandlePostCommandExecution method.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void WhenCommandExecutes(object sender, EventArgs e)
        {
            HandlePostCommandExecution();
        }
    }
}
