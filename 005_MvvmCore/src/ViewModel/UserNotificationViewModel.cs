/*
 * Drives a single on-screen notification dialog fed by the static NotificationHub event. An
 * incoming notification shows at once, replaces a visible one when its priority compares lower, or
 * waits in one of three per-priority first-in, first-out queues. When the shown one is acted on or
 * dismissed, the next is taken from the High queue, then Normal, then Low. While a notification is
 * shown, its text, color, busy state and up to three buttons are copied into bindable properties,
 * and its Changed and DismissRequested events are handled. Each arrival also gets a sequence
 * number, so the view can show "n of total".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Mvvm.Core.Notification;

namespace Mvvm.Core.ViewModel {
    public class UserNotificationViewModel : ViewModelBase {
        private readonly ILog _logger;
        /// <summary>
        /// One queue per priority, all created in the constructor, so a lookup by any of the three
        /// priorities never misses.
        /// </summary>
        private readonly Dictionary<NotificationPriority, List<UserNotification>> _notifications;
        private RelayCommand _button1Command;
        private string _button1Text;
        private RelayCommand _button2Command;
        private string _button2Text;
        private RelayCommand _button3Command;
        private string _button3Text;
        private RelayCommand _cancelCommand;
        private DialogColorScheme _color;
        private string _errorTitle;
        private bool _isBusy;
        private bool _isButton2Visible;
        private bool _isButton3Visible;
        private UserNotification _visibleNotification;

        /// <summary>
        /// Guards the queues and the visible notification while arrivals, dismissals and change
        /// events swap what is shown.
        /// </summary>
        private readonly object _gate = new object();
        private string _checkBoxMessage;
        private bool _checkBoxIsChecked;

        /// <summary>
        /// Maps each notification still counted to the sequence number it got on arrival. An entry
        /// is removed when its notification is retired or dropped from a queue.
        /// </summary>
        private readonly Dictionary<UserNotification, int> _notificationCount = new Dictionary<UserNotification, int>();
        private bool _showNotificationCount;
        private int _totalNotificationCount;

        public UserNotificationViewModel(ILog logger) {
            _logger = logger;
            // The hub event is static, so this instance stays subscribed, and reachable through
            // it, until Cleanup removes the handler.
            NotificationHub.UserNotificationRequest += WhenUserNotificationIsReceived;
            _notifications = new Dictionary<NotificationPriority, List<UserNotification>> {
                                    { NotificationPriority.High, new List<UserNotification>() },
                                    { NotificationPriority.Normal, new List<UserNotification>() },
                                    { NotificationPriority.Low, new List<UserNotification>() }
                                };
        }

        /// <summary>
        /// Shared by all instances; holds the last visibility that any instance set.
        /// </summary>
        public static bool IsNotificationVisible { get; private set; }

        public System.Windows.Input.ICommand Button1Command => _button1Command ?? (_button1Command = new RelayCommand(ClickButton1, CanClickButton1));

        public string Button1Text {
            get { return _button1Text; }
            set {
                _button1Text = value;
                RaisePropertyChanged(() => Button1Text);
            }
        }

        public System.Windows.Input.ICommand Button2Command => _button2Command ?? (_button2Command = new RelayCommand(ClickButton2, CanClickButton2));

        public string Button2Text {
            get { return _button2Text; }
            set {
                _button2Text = value;
                RaisePropertyChanged(() => Button2Text);
            }
        }

        public bool IsButton2Visible {
            get { return _isButton2Visible; }
            set {
                _isButton2Visible = value;
                RaisePropertyChanged(() => IsButton2Visible);
            }
        }

        public System.Windows.Input.ICommand Button3Command => _button3Command ?? (_button3Command = new RelayCommand(ClickButton3, CanClickButton3));

        public string Button3Text {
            get { return _button3Text; }
            set {
                _button3Text = value;
                RaisePropertyChanged(() => Button3Text);
            }
        }

        public bool IsButton3Visible {
            get { return _isButton3Visible; }
            set {
                _isButton3Visible = value;
                RaisePropertyChanged(() => IsButton3Visible);
            }
        }

        public System.Windows.Input.ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, CanCancel));

        public DialogColorScheme Color {
            get { return _color; }
            set {
                _color = value;
                RaisePropertyChanged(() => Color);
            }
        }

        /// <summary>
        /// Written only through ErrorMessage, which raises the change notification.
        /// </summary>
        public string Error { get; private set; }

        public string ErrorMessage {
            get { return Error; }
            set {
                Error = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        public string ErrorTitle {
            get { return _errorTitle; }
            set {
                _errorTitle = value;
                RaisePropertyChanged(() => ErrorTitle);
            }
        }

        public bool IsErrorVisible { get; private set; }

        public bool IsVisible {
            get { return IsErrorVisible; }
            set {
                var originallyVisible = IsErrorVisible;
                IsNotificationVisible = IsErrorVisible = value;
                // On hide, the bindings are cleared. The same RelayCommands are kept, so handlers
                // attached to them keep getting CanExecuteChanged.
                if (!IsErrorVisible) {
                    ClearBindings();
                    _visibleNotification = null;
                }

                // IsVisibleChanged fires only on a real change. Replacing one visible notification
                // with another keeps the value true and fires nothing.
                if (originallyVisible != value) {
                    RaiseIsVisibleChanged();
                }
            }
        }

        public bool IsBusy {
            get { return _isBusy; }
            set { Set(ref _isBusy, value); }
        }

        public string CheckBoxMessage
        {
            get { return _checkBoxMessage; }
            set { Set(ref _checkBoxMessage, value); }
        }

        public bool CheckBoxIsChecked
        {
            get { return _checkBoxIsChecked; }
            set { Set(ref _checkBoxIsChecked, value); }
        }

        public int TotalNotificationCount {
            get { return _totalNotificationCount; }
            set { Set(ref _totalNotificationCount, value); }
        }

        public bool ShowNotificationCount {
            get { return _showNotificationCount; }
            set { Set(ref _showNotificationCount, value); }
        }

        /// <summary>
        /// Sequence number of the shown notification, or 0 when none is shown or it has no entry.
        /// </summary>
        public int CurrentNotificationNumber {
            get { return _visibleNotification != null && _notificationCount.ContainsKey(_visibleNotification) ? _notificationCount[_visibleNotification] : 0; }
        }

        /// <summary>
        /// Example: three arrivals get the numbers 1, 2 and 3; while the second is shown, this
        /// reads "2 of 3".
        /// </summary>
        public string NotificationCountString {
            get { return $"{CurrentNotificationNumber} of {TotalNotificationCount}"; }
        }

        public event EventHandler IsVisibleChanged;

        public override void Cleanup() {
            NotificationHub.UserNotificationRequest -= WhenUserNotificationIsReceived;
            base.Cleanup();
        }

        /// <summary>
        /// Cancel is never executable, so the command stays disabled; invoking Cancel anyway throws
        /// InvalidOperationException.
        /// </summary>
        private bool CanCancel() {
            return false;
        }

        private bool CanClickButton1() {
            return CanExecuteAction(0);
        }

        private bool CanClickButton2() {
            return CanExecuteAction(1);
        }

        private bool CanClickButton3() {
            return CanExecuteAction(2);
        }

        /// <summary>
        /// Maps a button to an action by index, 0 to 2. A busy notification with no actions
        /// disables every button, and an index past the action list or a null entry gives false.
        /// Otherwise the action's own CanExecute decides. Example: with two actions, button 3 asks
        /// for index 2 and gets false.
        /// </summary>
        private bool CanExecuteAction(int actionIndex) {
            if (_visibleNotification != null)
            {
                if (_visibleNotification.Processing && _visibleNotification.Actions.Count == 0)
                    return false;

                if (_visibleNotification.Actions.Count >= actionIndex + 1)
                {
                    var action = _visibleNotification.Actions[actionIndex];
                    if (action != null)
                        return action.Action.CanExecute(null);
                }
            }
            return false;
        }

        private void Cancel() {
            throw new InvalidOperationException("You can't cancel this.");
        }

        /// <summary>
        /// Blanks the texts and hides the optional buttons; the color, busy flag and check box
        /// state keep their last values.
        /// </summary>
        private void ClearBindings() {
            Button1Text = null;
            Button2Text = null;
            Button3Text = null;
            IsButton2Visible = false;
            IsButton3Visible = false;
            ErrorMessage = null;
            ErrorTitle = null;
            CheckBoxMessage = null;
            _button1Command?.RaiseCanExecuteChanged();
            _button2Command?.RaiseCanExecuteChanged();
            _button3Command?.RaiseCanExecuteChanged();
        }

        private void ClickButton1() {
            ExecuteAction(0);
        }

        private void ClickButton2() {
            ExecuteAction(1);
        }

        private void ClickButton3() {
            ExecuteAction(2);
        }

        /// <summary>
        /// Retires the shown notification by detaching its handlers and dropping its sequence
        /// entry, and resets the total to 0 once no entries remain. Example: with numbers 1 and 2
        /// counted, closing 1 leaves the total at 2, so the next one reads "2 of 2", and a later
        /// arrival gets 3.
        /// </summary>
        private void DequeueOrClose() {
            lock (_gate) {
                if (_visibleNotification != null) {
                    _visibleNotification.DismissRequested -= WhenNotificationDismissalIsRequested;
                    _visibleNotification.Changed -= WhenNotificationChanges;
                    _notificationCount.Remove(_visibleNotification);
                    if (_notificationCount.Count == 0)
                        TotalNotificationCount = 0;
                    _visibleNotification = null;
                }
                // Hiding first clears the bindings. The next message then
                // loads into a blank state and raises IsVisibleChanged again.
                IsVisible = false;

                var nextMessage = GetNextMessage();
                if (nextMessage != null) {
                    LoadMessageData(nextMessage);
                }
                // The counter is shown only while more than one notification is counted.
                ShowNotificationCount = _notificationCount.Count > 1;
                RaisePropertyChanged(nameof(NotificationCountString));
            }
        }


        /// <summary>
        /// Takes the next waiting notification, trying High, then Normal, then Low; returns null
        /// when all three queues are empty.
        /// </summary>
        private UserNotification GetNextMessage() {
            return (GetNextMessage(NotificationPriority.High) ??
                    GetNextMessage(NotificationPriority.Normal)) ??
                   GetNextMessage(NotificationPriority.Low);
        }

        private UserNotification GetNextMessage(NotificationPriority priority) {
            // Takes from the front, so each priority is served first in, first out.
            while (_notifications[priority].Count > 0) {
                var next = _notifications[priority][0];
                _notifications[priority].RemoveAt(0);
                // One dismissed while it waited (on Android, each has its own dialog at once) is
                // dropped.
                if (!next.IsDismissed)
                    return next;
                // Its sequence entry is removed too, but the total is not lowered here.
                _notificationCount.Remove(next);
            }
            return null;
        }


        private void ExecuteAction(int actionIndex) {
            // Copies the check box state back first, so the notification holds it when the action
            // runs.
            _visibleNotification.CheckBoxIsChecked = CheckBoxIsChecked;

            if (CanExecuteAction(actionIndex) && _visibleNotification.Actions.Count >= actionIndex + 1) {
                var action = _visibleNotification.Actions[actionIndex];
                _logger.Info($"User selected '{action.ActionMessage}' on message '{_visibleNotification.Message}'");
                action.Action.Execute(null);
            }

            // Runs whether or not the action was allowed, so a click always closes the shown
            // notification and moves on.
            DequeueOrClose();
        }

        /// <summary>
        /// The sequence number is the running total plus one and is assigned before the lock. The
        /// notification then shows at once when nothing is visible, replaces the shown one when its
        /// Priority compares lower, or is appended to its own queue otherwise.
        /// </summary>
        private void HandleNotification(UserNotification notification) {
            _notificationCount.Add(notification, TotalNotificationCount + 1);
            TotalNotificationCount += 1;
            ShowNotificationCount = _notificationCount.Count > 1;
            RaisePropertyChanged(nameof(NotificationCountString));

            lock (_gate) {
                if (IsVisible) {
                    if (notification.Priority < _visibleNotification.Priority) {
                        _visibleNotification.DismissRequested -= WhenNotificationDismissalIsRequested;
                        _visibleNotification.Changed -= WhenNotificationChanges;
                        // The displaced notification goes back to the front of its own queue, so
                        // it returns before others of its priority; its handlers are attached
                        // again when it is next loaded.
                        _notifications[_visibleNotification.Priority].Insert(0, _visibleNotification);
                        // IsVisible stays true here, so the bindings are not cleared first.
                        // LoadUserInterfaceProperties overwrites every one of them, and no
                        // IsVisibleChanged fires.
                        LoadMessageData(notification);
                    }
                    else {
                        _notifications[notification.Priority].Add(notification);
                        _logger?.WarnFormatted("Notification '{0}' will be queued because '{1}' is visible and has higher priority", notification.Caption, _visibleNotification.Caption);
                    }
                }
                else
                    LoadMessageData(notification);
            }
        }

        /// <summary>
        /// The commands requeried at the end of LoadUserInterfaceProperties read
        /// _visibleNotification, so it is stored and its events attached before the properties are
        /// filled.
        /// </summary>
        private void LoadMessageData(UserNotification notification) {
            _logger.Debug($"USER {notification.Severity.ToString().ToUpperInvariant()}: {notification.Message}");
            _visibleNotification = notification;
            notification.DismissRequested += WhenNotificationDismissalIsRequested;
            notification.Changed += WhenNotificationChanges;
            LoadUserInterfaceProperties(notification);
            IsVisible = true;
        }

        private void LoadUserInterfaceProperties(UserNotification notification) {
            DialogColorScheme color;
            // Warning, Error and Success get yellow, red and green; any other severity is shown in
            // black.
            switch (notification.Severity) {
                case NotificationSeverity.Warning:
                    color = DialogColorScheme.Yellow;
                    break;
                case NotificationSeverity.Error:
                    color = DialogColorScheme.Red;
                    break;
                case NotificationSeverity.Success:
                    color = DialogColorScheme.Green;
                    break;
                default:
                    color = DialogColorScheme.Black;
                    break;
            }

            // A notification still processing with no actions shows as busy with every button text
            // blank. Button 1 has no visibility flag, so only its text is emptied.
            if (notification.Processing && notification.Actions.Count == 0) {
                Button1Text = string.Empty;
                Button2Text = string.Empty;
                Button3Text = string.Empty;
                IsButton2Visible = false;
                IsButton3Visible = false;
                IsBusy = true;
            }
            else {
                IsBusy = false;

                // Only the first three actions get buttons, and any further ones are never shown.
                // With no actions, button 1 reads "Ok" and the others are hidden.
                if (notification.Actions.Count >= 3) {
                    var one = notification.Actions[0];
                    var two = notification.Actions[1];
                    var three = notification.Actions[2];
                    Button1Text = one.ActionMessage;
                    Button2Text = two.ActionMessage;
                    Button3Text = three.ActionMessage;
                    IsButton2Visible = true;
                    IsButton3Visible = true;
                } else if (notification.Actions.Count == 2) {
                    var one = notification.Actions[0];
                    var two = notification.Actions[1];
                    Button1Text = one.ActionMessage;
                    Button2Text = two.ActionMessage;
                    Button3Text = string.Empty;
                    IsButton3Visible = false;
                    IsButton2Visible = true;
                } else if (notification.Actions.Count == 1) {
                    var one = notification.Actions[0];
                    Button1Text = one.ActionMessage;
                    Button2Text = string.Empty;
                    Button3Text = string.Empty;
                    IsButton2Visible = false;
                    IsButton3Visible = false;
                }
                else {
                    Button1Text = "Ok";
                    Button2Text = string.Empty;
                    Button3Text = string.Empty;
                    IsButton2Visible = false;
                    IsButton3Visible = false;
                }
            }

            ErrorMessage = notification.Message;
            ErrorTitle = notification.Caption;
            CheckBoxMessage = notification.CheckBoxMessage;
            CheckBoxIsChecked = notification.CheckBoxIsChecked;
            Color = color;
            // Requeries every button, because the actions and their CanExecute results may differ
            // from the previous notification.
            InvalidateCommands();
        }

        private void InvalidateCommands() {
            _button1Command?.RaiseCanExecuteChanged();
            _button2Command?.RaiseCanExecuteChanged();
            _button3Command?.RaiseCanExecuteChanged();
            _cancelCommand?.RaiseCanExecuteChanged();
        }

        private void WhenNotificationChanges(object sender, EventArgs e) {
            lock (_gate) {
                // Handlers are attached in LoadMessageData and removed when a notification is
                // replaced or retired; the sender's current state is reloaded into the bindings.
                if (!(sender is UserNotification))
                    return;

                var notification = (UserNotification)sender;
                LoadUserInterfaceProperties(notification);
            }
        }

        private void WhenNotificationDismissalIsRequested(object sender, EventArgs e) {
            // A dismissal moves on the same way a click does, then requeries the buttons for
            // whatever is now shown.
            DequeueOrClose();
            InvalidateCommands();
        }

        private void WhenUserNotificationIsReceived(object sender, NotificationEventArgs<UserNotification> e) {
            HandleNotification(e.Notification);
        }

        protected virtual void RaiseIsVisibleChanged() {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null reference.
            var handler = IsVisibleChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

    }
}
