/*
 * Keeps a newest-first list of toast view models that is fed by NotificationHub toast requests,
 * with each insertion queued onto the UI thread. Each insert caps the list at MaxToastCount, shows
 * the panel and, when AutoPopout is set, slides it out and starts a background task. That task
 * waits for a computed timeout, then slides the panel back in and removes the toast through
 * RemoveToast. ToastCount objects, one per severity, recount on every change to Toasts.
 * ToastViewModel wraps one notification and sends dismiss requests back to the panel's callback.
 * Cleanup detaches from the hub and from every child's subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Mvvm.Core.Notification;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Mvvm.Core.ViewModel
{
	public class ToastPanelViewModel
		: ViewModelBase
	{
		public const int MaxToastCount = 20;
		private const double DefaultTimeout = 5.25;
		private TimeSpan? _autoHideTimeout;

		private ICommand _clearWarningsCommand;
		private ICommand _dismissCommand;
		private ToastNotification _lastToast;
		private ICommand _mouseDownCommand;
		private RelayCommand _showNotificationInfoCommand;
		private bool _showPanel;
		private IList<ToastCount> _toastCounts;
		private ICommand _toggleVisibilityCommand;
		private bool _isOut;
		private readonly object _locker = new object();

		public ObservableCollection<ToastViewModel> Toasts { get; } = new ObservableCollection<ToastViewModel>();
		public bool RemoveOnDismiss { get; set; } = true;
		public bool AutoPopout { get; set; } = true;

		public ToastPanelViewModel()
		{
			ToastCounts = new List<ToastCount>();
			// Creates one counter for each NotificationSeverity value, and each counter subscribes
			// to Toasts.CollectionChanged in its constructor.
			foreach (NotificationSeverity item in Enum.GetValues(typeof(NotificationSeverity)))
			{
				ToastCounts.Add(new ToastCount(this, item));
			}

			// The designer gets one sample toast and returns before the hub subscription, so no
			// live toasts arrive at design time.
			if (IsInDesignMode)
			{
				InsertToast(new ToastNotification("TESTING", string.Format("Test data {0:HH:mm:ss}", DateTime.Now), NotificationSeverity.Success));
				return;
			}

			ShowPanel = false;
			IsOut = false;
			// Logger stays null when no container is available, and the receive handler then skips
			// logging.
			if (global::System.Mvvm.Current?.Ioc != null)
			{
				Logger = global::System.Mvvm.Current.Ioc.Get<ILog>();
			}

			NotificationHub.ToastNotificationRequest += WhenAToastNotificationIsReceived;
		}

		public ILog Logger { get; }

		public ToastViewModel Current
		{
			get { return Toasts.FirstOrDefault(); }
		}

		public ICommand ClearWarningsCommand
		{
			get { return _clearWarningsCommand ?? (_clearWarningsCommand = new StrongRelayCommand(ClearWarnings)); }
		}

		public bool IsOut
		{
			get { return _isOut; }
			set
			{
				// Set returns true only when the value really changes, so IsOutChanged fires only
				// on real transitions.
				if (Set(ref _isOut, value))
				{
					RaiseIsOutChanged(value);
				}
			}
		}

		public bool AutoHideActive
		{
			get
			{
				lock (_locker)
				{
					return false;
				}
			}
		}

		public ICommand MouseDownCommand
		{
			get { return _mouseDownCommand ?? (_mouseDownCommand = new StrongRelayCommand(DisableTimer)); }
			set
			{
				_mouseDownCommand = value;
				RaisePropertyChanged(() => MouseDownCommand);
			}
		}

		public bool ShowPanel
		{
			get { return _showPanel; }
			set
			{
				_showPanel = value;
				RaisePropertyChanged(() => ShowPanel);
			}
		}

		public ICommand ToggleVisibilityCommand
		{
			get { return _toggleVisibilityCommand ?? (_toggleVisibilityCommand = new RelayCommand(ToggleVisibility, CanToggleVisibility)); }
		}

		public TimeSpan AutoHideTimeout
		{
			get
			{
				var autoHideTimeout = _autoHideTimeout;
				if (autoHideTimeout == null)
				{
					return TimeSpan.FromSeconds(DefaultTimeout);
				}

				return autoHideTimeout.GetValueOrDefault();
			}
			set
			{
				// Rejects zero and negative spans. Until a value is set, the getter returns
				// DefaultTimeout seconds.
				if (value.TotalMilliseconds <= 0)
				{
					throw new InvalidOperationException();
				}

				_autoHideTimeout = value;
			}
		}

		public IList<ToastCount> ToastCounts
		{
			get { return _toastCounts; }
			set
			{
				_toastCounts = value;
				RaisePropertyChanged(() => ToastCounts);
			}
		}

		public bool HasToastNotifications
		{
			get { return Toasts.Count > 0; }
		}

		public ICommand ShowNotificationInfoCommand
		{
			get { return _showNotificationInfoCommand ?? (_showNotificationInfoCommand = new RelayCommand(ShowNotificationInfo, CanShowNotificationInfo)); }
		}

		public ICommand DismissCommand
		{
			get { return _dismissCommand ?? (_dismissCommand = new RelayCommand(DismissToast)); }
		}

		/// <summary>
		/// Returns text only when it adds something to the caption. It gives null with no current
		/// toast, when the message equals the caption, or when the message is empty.
		/// </summary>
		public string Message
		{
			get
			{
				if (Current == null)
				{
					return null;
				}

				if (Current.Message == Current.Caption)
				{
					return null;
				}

				if (string.IsNullOrEmpty(Current.Message))
				{
					return null;
				}

				return Current.Message;
			}
		}

		public event EventHandler<bool> IsOutChanged;

		private bool CanShowNotificationInfo()
		{
			var c = Current;
			if (c == null)
			{
				return false;
			}

			// Enables the command when there is body text to show, or when dismissing is possible.
			return !string.IsNullOrWhiteSpace(c.Message) || DismissCommand.CanExecute(null);
		}

		private void ShowNotificationInfo()
		{
			// Assumes Current is non-null, which CanShowNotificationInfo guards. A blank message
			// makes the call do nothing.
			var c = Current;
			if (!string.IsNullOrWhiteSpace(c.Message))
			{
				// Prefers the notification's own command. Otherwise it resends the toast as a
				// high-priority user notification, and then it slides the panel in.
				if (c.Notification.Command != null)
				{
					c.Notification.Command.Execute(null);
				}
				else
				{
					UserNotification.Send(c.Message, c.Caption, c.Severity, NotificationPriority.High);
				}

				IsOut = false;
			}
		}

		public override void Cleanup()
		{
			base.Cleanup();
			DisableTimer();
			// Detaches from the static hub first, so no new toasts are inserted while the children
			// are cleaned up.
			NotificationHub.ToastNotificationRequest -= WhenAToastNotificationIsReceived;

			foreach (var toast in Toasts)
			{
				toast.Cleanup();
			}

			foreach (var toastCount in ToastCounts)
			{
				toastCount.Cleanup();
			}
		}

		public void RemoveToast(ToastViewModel notification)
		{
			if (notification == null)
			{
				return;
			}

			DisableTimer();
			// Cleanup runs on the calling thread, while the collection change is marshalled to the
			// UI thread through InvokeOnUI.
			notification.Cleanup();

			System.Mvvm.Current.InvokeOnUI(() => 
			{
				Toasts.Remove(notification);
				// An empty list hides the panel and slides it in, and only then does
				// HasToastNotifications change.
				if (Toasts.Count == 0)
				{
					ShowPanel = false;
					IsOut = false;
					RaisePropertyChanged(() => HasToastNotifications);
				}

				RaisePropertyChanged(() => Current);
				RaisePropertyChanged(() => Message);
			});
		}

		private bool CanToggleVisibility()
		{
			return true;
		}

		private void ClearWarnings()
		{
			if (Toasts == null)
			{
				return;
			}

			// Iterates over a copy because removing items while enumerating the live collection
			// would throw.
			foreach (var item in new List<ToastViewModel>(Toasts))
			{
				item.Cleanup();
				Toasts.Remove(item);
			}

			DisableTimer();
			IsOut = false;
			ShowPanel = false;
			RaisePropertyChanged(() => HasToastNotifications);
			RaisePropertyChanged(() => Current);
			RaisePropertyChanged(() => Message);
		}

		private void DisableTimer()
		{
			lock (_locker)
			{
			}
		}

		public void InsertToast(ToastNotification notification)
		{
			// Newest goes to index 0, so Current is always the latest toast and the oldest sit at
			// the end.
			Toasts.Insert(0, new ToastViewModel(notification, DismissToast));
			RaisePropertyChanged(() => HasToastNotifications);
			RaisePropertyChanged(() => Current);
			RaisePropertyChanged(() => Message);
			// Only notifies if the command was already created, because the lazy getter builds it
			// on first use.
			if (_showNotificationInfoCommand != null)
			{
				_showNotificationInfoCommand.RaiseCanExecuteChanged();
			}

			// Drops the oldest entries from the end. For example, the 21st insert removes one
			// toast and leaves 20.
			while (Toasts.Count > MaxToastCount)
			{
				Toasts.RemoveAt(Toasts.Count - 1);
			}

			ShowPanel = true;
			if (AutoPopout)
			{
				IsOut = true;
				StartWarningTimer(notification);
			}
		}

		public void DismissToast()
		{
			DismissToast(Current);
		}

		private void DismissToast(ToastViewModel obj)
		{
			if (RemoveOnDismiss)
			{
				RemoveToast(obj);
			}
		}

		private void StartWarningTimer(ToastNotification notification)
		{
			// Records the most recently timed notification, which the task later compares against
			// to decide whether to slide the panel in.
			_lastToast = notification;
			lock (_locker)
			{
				// The lock covers only the scheduling of the task. The wait itself runs outside it
				// on a pool thread.
				Task.Run(() => 
				{
					TimeSpan autoHideTimeout;
					// Picks the timeout in this order: the notification's own positive Timeout
					// first, then 7.5 s for toasts with a command while AutoHideTimeout is at most
					// the default, then 5.25 s if AutoHideTimeout is about 7.5 s, and otherwise
					// AutoHideTimeout.
					if (notification.Timeout != null && notification.Timeout.Value > TimeSpan.Zero)
					{
						autoHideTimeout = notification.Timeout.Value;
					}
					else if (notification.Command != null && AutoHideTimeout <= TimeSpan.FromSeconds(DefaultTimeout))
					{
						autoHideTimeout = TimeSpan.FromSeconds(7.5);
					}
					else if (Math.Abs(AutoHideTimeout.TotalSeconds - 7.5) < 0.1)
					{
						autoHideTimeout = TimeSpan.FromSeconds(DefaultTimeout);
					}
					else
					{
						autoHideTimeout = AutoHideTimeout;
					}

					// Errors with no explicit Timeout get 2 extra seconds. At the default this
					// gives 5.25 + 2 = 7.25 s, or 7.5 + 2 = 9.5 s when the error has a command.
					if (notification.Severity == NotificationSeverity.Error)
					{
						if (notification.Timeout == null)
						{
							autoHideTimeout = autoHideTimeout.Add(TimeSpan.FromSeconds(2));
						}
					}

					var sw = Stopwatch.StartNew();
					// Polls in steps of roughly 100 ms, so a dismissed notification ends the wait
					// early instead of after the full timeout.
					while(sw.Elapsed < autoHideTimeout)
					{
						Task.Delay(100).Wait(autoHideTimeout);
						if (notification.IsDismissed)
						{
							break;
						}
					}

					// Slides the panel in only if this toast is still the one on top, or was the
					// last one timed. An older timer must not hide a newer toast.
					if (notification == Current?.Notification || _lastToast == notification)
					{
						IsOut = false;
					}

					// Removal goes through RemoveToast, which performs the collection change on
					// the UI thread even though this code runs on a pool thread.
					if (RemoveOnDismiss)
					{
						foreach (var item in Toasts.ToArray())
						{
							if (item.Notification == notification)
							{
								RemoveToast(item);
								break;
							}
						}
					}
				});
			}
		}

		private void ToggleVisibility()
		{
			IsOut = !IsOut;
			DisableTimer();
		}

		private void WhenAToastNotificationIsReceived(object sender, NotificationEventArgs<ToastNotification> e)
		{
			if (Logger != null)
			{
				// Errors and warnings are logged at Warn level and all other severities at Debug
				// level.
				if (e.Notification.Severity == NotificationSeverity.Error ||
					e.Notification.Severity == NotificationSeverity.Warning)
				{
					Logger.Warn(string.Format("TOAST {0}: {1} - {2}", e.Notification.Severity, e.Notification.Caption, e.Notification.Message));
				}
				else
				{
					Logger.Debug(string.Format("TOAST {0}: {1} - {2}", e.Notification.Severity, e.Notification.Caption, e.Notification.Message));
				}
			}
			
			// The insert is only queued here, so the handler returns before the toast is added.
			System.Mvvm.Current.BeginInvokeOnUI(() => InsertToast(e.Notification));
		}

		protected virtual void RaiseIsOutChanged(bool state)
		{
			IsOutChanged?.Invoke(this, state);
		}
	}

	public class ToastCount
		: ViewModelBase
	{
		private readonly ToastPanelViewModel _vm;

		public ToastCount(ToastPanelViewModel vm, NotificationSeverity severity)
		{
			_vm = vm;
			Severity = severity;
			_vm.Toasts.CollectionChanged += WhenToastCollectionChanges;
		}

		public NotificationSeverity Severity { get; }

		/// <summary>
		/// Computed on each read by scanning Toasts. A null panel or list counts as zero.
		/// </summary>
		public int Count
		{
			get
			{
				if (_vm == null || _vm.Toasts == null)
				{
					return 0;
				}

				return _vm.Toasts.Count(toast => toast.Severity == Severity);
			}
		}

		public bool HasNotifications
		{
			get { return Count > 0; }
		}

		public override void Cleanup()
		{
			base.Cleanup();
			// Must be called to detach from the panel's collection, since the panel keeps each
			// counter subscribed otherwise.
			_vm.Toasts.CollectionChanged -= WhenToastCollectionChanges;
		}

		private void WhenToastCollectionChanges(object sender, NotifyCollectionChangedEventArgs e)
		{
			RaisePropertyChanged(() => Count);
			RaisePropertyChanged(() => HasNotifications);
		}
	}

	public sealed class ToastViewModel
		: ViewModelBase
	{
		private readonly ToastNotification _notification;
		private readonly Action<ToastViewModel> _dismissAction;
		private ICommand _removeCommand;

		/// <summary>
		/// Both arguments are required. The dismiss callback is the panel's DismissToast, which
		/// removes the toast only when RemoveOnDismiss is set.
		/// </summary>
		public ToastViewModel(ToastNotification notification, Action<ToastViewModel> dismissAction)
		{
			if (notification == null)
			{
				throw new ArgumentNullException("notification");
			}

			if (dismissAction == null)
			{
				throw new ArgumentNullException("dismissAction");
			}

			_notification = notification;
			_dismissAction = dismissAction;
			// These subscriptions keep the view model reachable from the notification until
			// Cleanup removes them.
			_notification.Changed += WhenNotificationChanges;
			_notification.DismissRequested += WhenNotificationDismissRequested;
		}

		private void WhenNotificationDismissRequested(object sender, System.EventArgs e)
		{
			Dismiss();
		}

		private void WhenNotificationChanges(object sender, System.EventArgs e)
		{
			RaisePropertyChanged(() => Caption);
			RaisePropertyChanged(() => Message);
		}

		public string Caption
		{
			get { return _notification.Caption; }
		}

		public ToastNotification Notification
		{
			get { return _notification; }
		}

		public string Message
		{
			get { return _notification.Message; }
		}

		public NotificationSeverity Severity
		{
			get { return _notification.Severity; }
		}

		public DateTime TimeStamp
		{
			get { return _notification.TimeStamp; }
		}

		public ICommand RemoveCommand
		{
			get { return _removeCommand ?? (_removeCommand = new StrongRelayCommand(Dismiss)); }
		}

		/// <summary>
		/// Unlike the panel's Message, an empty string counts as unique here, because only null and
		/// equality with the caption are excluded.
		/// </summary>
		public bool IsMessageUnique
		{
			get { return Message != null && Message != Caption; }
		}

		private void Dismiss()
		{
			_dismissAction.Invoke(this);
		}

		public override void Cleanup()
		{
			base.Cleanup();
			_notification.Changed -= WhenNotificationChanges;
			_notification.DismissRequested -= WhenNotificationDismissRequested;
		}
	}
}
