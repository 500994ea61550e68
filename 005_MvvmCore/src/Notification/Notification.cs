using System;

namespace Mvvm.Core.Notification
{
    /// <summary>
    /// Base for user and toast notifications; subclasses decide where Send delivers them.
    /// </summary>
    public abstract class Notification
    {
        #region Constructors and Public Methods

        /// <summary>
        /// Protected constructor that provides a default priority.
        /// </summary>
        protected Notification(string message, string caption, NotificationSeverity severity)
            : this(message, caption, severity, NotificationPriority.Normal)
        {

        }

        /// <summary>
        /// Protected constructor
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="severity">The severity.</param>
        protected Notification(string message, string caption, NotificationSeverity severity, NotificationPriority priority)
        {
            Message = message;
            Caption = caption;
            Severity = severity;
            Priority = priority;

            // Local time of construction; Update does not change it.
            this.TimeStamp = DateTime.Now;
        }

        public DateTime TimeStamp { get; private set; }

        /// <summary>
        /// Sends this instance.
        /// </summary>
        public abstract void Send();


        #endregion

        #region Events

        /// <summary>
        /// Event that will be raised if the properties of this notification change.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Event that will be raised if this notification is dismissed.
        /// </summary>
        public event EventHandler DismissRequested;

        #endregion

        #region Public Properties


        public string Caption { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether this instance is dismissed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is dismissed; otherwise, <c>false</c>.
        /// </value>
        public bool IsDismissed { get; protected set; }


        public string Message { get; protected set; }


        public NotificationPriority Priority { get; private set; }


        public NotificationSeverity Severity { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Attempt to dismiss the notification. Raises the <see cref="DismissRequested"/> event.
        /// </summary>
        public virtual void Dismiss()
        {
            IsDismissed = true;
            RaiseDismissRequested();
        }

        /// <summary>
        /// Update the caption and message of this notification. Will raise the <see cref="Changed"/> event.
        /// Typically used for sskin-dismissable notifications.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        public void Update(string message, string caption)
        {
            Caption = caption;
            Message = message;
            IsDismissed = false;

            RaiseChanged();
        }

        /// <summary>
        /// Raises the <see cref="Changed"/> event.
        /// </summary>
        protected virtual void RaiseChanged()
        {
            // Copying the delegate first avoids a race with unsubscription between the null check
            // and the call.
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void RaiseDismissRequested()
        {
            EventHandler handler = DismissRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
