/*
 * Keeps at most one screen and one dialog presented at a time, and holds other requests in
 * per-priority queues until the visible one is hidden. Show requests go through InternalShowView
 * or ShowDialog. These resolve a view through the factory, bind its DataContext, pass it to the
 * presenter and record the request as visible. HideView and HideDialog reverse this and promote
 * the next queued request, checking High, then Normal, then Low. Back navigation comes from the
 * command or from a BackNavigationArgs message on the default messenger, and hides the dialog
 * before the screen. NavigateHome repeats back navigation until only the home entry remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Mvvm.Core.Notification;
using Mvvm.Core.ViewModel;

namespace Mvvm.Core
{
    public class ViewHost : IViewHost, IViewNavigation
    {
        /// <summary>
        /// The dialog now presented, tracked apart from Current so a dialog can overlay a screen;
        /// both are checked independently throughout.
        /// </summary>
        private ScreenRequest _currentDialog;
        private RelayCommand _navigateBackCommand;
        /// <summary>
        /// Waiting dialogs per priority; index 0 of each list is promoted first, displaced dialogs
        /// are inserted at 0 and newly queued ones appended.
        /// </summary>
        private readonly Dictionary<NotificationPriority, List<ScreenRequest>> _dialogMessages;
        private readonly IViewFactory _factory;
        private readonly ILog _logger;
        /// <summary>
        /// Waiting screens per priority, ordered the same way as the dialog queues: index 0 comes
        /// back first.
        /// </summary>
        private readonly Dictionary<NotificationPriority, List<ScreenRequest>> _messages;
        private readonly IViewPresenter _presenter;
        private RelayCommand _navigateNextCommand;
        private RelayCommand _selectOkCommand;
        /// <summary>
        /// Overlay view model whose visibility counts toward HasView and ViewStackCount and blocks
        /// back navigation unless the current message requires it.
        /// </summary>
        private readonly UserNotificationViewModel _notifications;

        /// <summary>
        /// When true, NavigateHome stops with one entry left in ViewStackCount; when false it keeps
        /// going until the count reaches zero.
        /// </summary>
        public bool HomeIsOnStack { get; set; } = true;

        public ViewHost(
            IViewFactory factory,
            IViewPresenter presenter,
            IViewModelLocator locator,
            ILog logger)
        {
            _factory = factory;
            _presenter = presenter;
            _logger = logger;

            // All three priorities are pre-filled so indexing the queues by High, Normal or Low
            // never misses a key.
            _messages = new Dictionary<NotificationPriority, List<ScreenRequest>>
            {
                {NotificationPriority.High, new List<ScreenRequest>()},
                {NotificationPriority.Normal, new List<ScreenRequest>()},
                {NotificationPriority.Low, new List<ScreenRequest>()}
            };

            _dialogMessages = new Dictionary<NotificationPriority, List<ScreenRequest>>
            {
                {NotificationPriority.High, new List<ScreenRequest>()},
                {NotificationPriority.Normal, new List<ScreenRequest>()},
                {NotificationPriority.Low, new List<ScreenRequest>()}
            };

            // The overlay is fetched once from the locator, and its visibility changes drive the
            // notification content on the presenter.
            _notifications = locator.GetFromKernel<UserNotificationViewModel>(ViewContext.Application);
            _notifications.IsVisibleChanged += WhenNotificationVisibilityChanges;

            // Registers with this host as recipient so back requests broadcast on the default
            // messenger reach OnBackNavigationRequested.
            Messenger.Default.Register<BackNavigationArgs>(this, OnBackNavigationRequested);
        }

        /// <summary>
        /// Acts only when the flag is set and CanNavigateBack agrees; the result of NavigateBack is
        /// discarded.
        /// </summary>
        private void OnBackNavigationRequested(BackNavigationArgs obj)
        {
            if (obj.IsBackNavigationRequested)
            {
                _logger.Debug("Back navigation requested");

                if (CanNavigateBack())
                {
                    _logger.Debug("Navigating view host back");
                    NavigateBack();
                }
            }
        }

        /// <summary>
        /// The setter moves the PropertyChanged and Invalidate subscriptions from the old request
        /// to the new one, so only the visible screen drives title and command refresh. Writing
        /// _current directly would skip this and leave handlers attached to a hidden screen.
        /// </summary>
        private ScreenRequest Current
        {
            get { return _current; }
            set
            {
                if (_current?.ViewModel != null)
                {
                    _current.ViewModel.PropertyChanged -= OnCurrentViewModelPropertyChanged;
                }
                if (_current != null)
                {
                    _current.Message.Invalidate -= OnMessageInvalidate;
                }

                _current = value;

                if (_current?.ViewModel != null)
                {
                    _current.ViewModel.PropertyChanged += OnCurrentViewModelPropertyChanged;
                }
                if (_current != null)
                {
                    _current.Message.Invalidate += OnMessageInvalidate;
                }
            }
        }

        private void OnMessageInvalidate(object sender, EventArgs e)
        {
            InvalidateCommands();
        }

        /// <summary>
        /// Null when nothing is shown or the current screen has no title.
        /// </summary>
        public string Title
        {
            get
            {
                string title;
                TryGetViewTitle(out title);
                return title;
            }
        }

        /// <summary>
        /// Only a change to the "Title" property is forwarded; other property changes are ignored.
        /// </summary>
        private void OnCurrentViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Title")
            {
                RaiseInvalidateTitle();
            }
        }

        /// <summary>
        /// A new view is obtained from the factory each time the overlay becomes visible; hiding it
        /// clears the presenter slot, and either way ScreenChanged and command state are refreshed.
        /// </summary>
        private void WhenNotificationVisibilityChanges(object sender, EventArgs e)
        {
            if (_notifications.IsVisible)
            {
                var vt = _factory.GetViewType(_notifications);
                var view = _factory.GetView(vt);
                view.DataContext = _notifications;
                _presenter.NotificationContent = view;
            }
            else
            {
                _presenter.NotificationContent = null;
            }

            RaiseScreenChanged();
            InvalidateCommands();
        }

        private ScreenRequest _current;

        /// <summary>
        /// The commands are built lazily by their getters, so any of them may still be null here.
        /// </summary>
        private void InvalidateCommands()
        {
            _navigateBackCommand?.RaiseCanExecuteChanged();
            _navigateNextCommand?.RaiseCanExecuteChanged();
            _selectOkCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Rejects a request without a view model before any queue or presenter state changes.
        /// </summary>
        public void ShowView(ScreenRequest request)
        {
            if (request.ViewModel == null)
            {
                throw new InvalidOperationException("Viewmodel must be set on screen request before calling show view");
            }

            InternalShowView(request, false);
        }

        public void HideView(ScreenRequest screenRequest)
        {
            HideView(screenRequest, false);
        }

        /// <summary>
        /// Dialog requests are handed to ShowDialog; screen requests compete with Current by
        /// priority value. When both have priority Normal, the check at &lt;= passes: the old
        /// screen is inserted at index 0 of the Normal list and the new one is shown. Hiding the
        /// new one later returns the old one first.
        /// </summary>
        private void InternalShowView(ScreenRequest request, bool isReshow)
        {
            try
            {
                _logger.DebugFormatted("Received show view request for {0} of type {1}", request.Message.GetType().Name, request.Type);
                var viewModel = request.ViewModel;
                if (request.Type == ScreenRequestType.Dialog)
                {
                    ShowDialog(request);
                }
                else
                {
                    if (Current != null)
                    {
                        // A request counts as already visible if it is the same object, or carries
                        // the same message and view model.
                        if (Current == request || Current.Message == request.Message && Current.ViewModel == request.ViewModel)
                        {
                            _logger.Debug($"Screen {request.Message} is already visible");
                            return;
                        }

                        if (request.Message.Priority <= Current.Message.Priority)
                        {
                            _messages[Current.Message.Priority].Insert(0, Current);

                            _logger.InfoFormatted("Replacing existing screen {0} with {1}",
                                Current.Message.GetViewModelType().Name,
                                viewModel.GetType().Name);
                        }
                        else
                        {
                            // A queued request returns before any view is built; the finally block
                            // still runs but skips OnShow, because this request is neither Current
                            // nor the dialog.
                            _messages[request.Message.Priority].Add(request);
                            _logger.InfoFormatted("The current view {0} has a higher priority than {1}", Current.ViewModel,
                                viewModel);
                            return;
                        }
                    }

                    var viewType = _factory.GetViewType(viewModel);
                    if (viewType == null)
                    {
                        throw new NullReferenceException(
                            $"Failed to find a view type for view model '{viewModel}'.  Make sure type is registered or follows naming convention.");
                    }

                    // A message that already holds a View has been shown before, so it is treated
                    // as a reshow whatever the caller passed.
                    if (request.Message.View != null)
                    {
                        isReshow = true;
                    }

                    request.IsReshow = isReshow;

                    // The created view is cached on the message, so a later reshow reuses the same
                    // instance and its state.
                    var view = request.Message.View ?? (request.Message.View = _factory.GetView(viewType));
                    if (view == null)
                    {
                        throw new ArgumentNullException(nameof(viewModel),
                            $"Failed to find a view of type '{viewType}' for view model '{viewModel}'");
                    }

                    // An existing DataContext is kept, so a reused view keeps its original
                    // binding.
                    if (view.DataContext == null)
                    {
                        view.DataContext = viewModel;
                    }

                    // If we inject a wrapper, we need to provide the underlying view to the presenter
                    object targetView = view;
                    if (view is ViewWrapper)
                    {
                        targetView = ((ViewWrapper)view).View;
                    }

                    _presenter.ShowView(targetView, request);
                    // Assigned only after the presenter call returns, so an exception from the
                    // presenter leaves Current unchanged.
                    Current = request;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                throw;
            }
            finally
            {
                // Runs on every path, including early returns and exceptions. OnShow fires only
                // when the request ended up as the current screen or dialog.
                InvalidateCommands();
                RaiseScreenChanged();

                if (Current == request || _currentDialog == request)
                {
                    request.Message.OnShow(this, request.ViewModel, isReshow);
                }
            }
        }

        /// <summary>
        /// Returns true when the request was hidden or removed from its queue. A request found
        /// nowhere gives false, except while navigating home, where it counts as success so
        /// NavigateHome keeps looping.
        /// </summary>
        internal bool HideView(ScreenRequest screenRequest, bool navigatingHome)
        {
            try
            {
                _logger.DebugFormatted("Received hide view request for {0} of type {1}", screenRequest.Message.GetType().Name, screenRequest.Type);

                if (screenRequest.Type == ScreenRequestType.Dialog)
                {
                    return HideDialog(screenRequest);
                }

                // A screen that isn't current is taken out of its priority queue instead, using
                // List.Remove on that request.
                if (Current == null || Current.Message != screenRequest.Message)
                {
                    if (!_messages[screenRequest.Message.Priority].Remove(screenRequest))
                    {
                        if (!navigatingHome)
                        {
                            _logger.WarnFormatted(
                                "Received a hide message from {0}:{1} that wasn't found and isn't currently visible",
                                screenRequest.Message, screenRequest.Message.GetViewModelType());

                            return false;
                        }
                        else
                        {
                            _logger.Info($"Hiding {screenRequest.Message} in path to navigate home");
                            return true;
                        }
                    }

                    // We aren't the current view, but we do have things in the back stack that match

                    return true;
                }

                // Cleared through the property before the presenter hides the view, which detaches
                // the title and invalidate handlers.
                Current = null;
                _presenter.HideView(screenRequest);

                // The next screen is removed from its queue here, so ViewStackCount no longer
                // includes it.
                var next = GetNextMessage();
                if (next != null)
                {
                    // While navigating home, the next screen is never presented. If HomeIsOnStack
                    // is false or more than one entry remains, it goes back through HideView; that
                    // call finds it neither current nor queued and, because navigatingHome is
                    // true, returns true after its OnHidden runs.
                    if (navigatingHome)
                    {
                        if (!HomeIsOnStack || ViewStackCount > 1)
                        {
                            HideView(next, true);
                        }
                    }
                    else
                    {
                        InternalShowView(next, true);
                    }

                }
                else
                {
                    _logger.Warn("No more views to display in view host");
                    // Reached only on the screen path when no queued screen is left; the view
                    // context is then cleaned on the main context.
                    ViewContextHub.CleanViewContext(this, ViewContext.CleanOnMain);
                }

                return true;
            }
            finally
            {
                // OnHidden is raised for every hide request, including dialogs and requests that
                // were not found.
                InvalidateCommands();
                RaiseScreenChanged();

                screenRequest.Message.OnHidden(this);
            }
        }

        /// <summary>
        /// Created on first access and reused; its availability comes from CanNavigateBack and is
        /// refreshed by InvalidateCommands.
        /// </summary>
        public ICommand NavigateBackCommand =>
            _navigateBackCommand ?? (_navigateBackCommand = new RelayCommand(NavigateBack, CanNavigateBack, false));

        /// <summary>
        /// Prefers the SelectOkCommand of the dialog's view model, then the current screen's. The
        /// host's own fallback uses CanSelectOk, which returns false, so that fallback never
        /// enables.
        /// </summary>
        public ICommand SelectOkCommand
        {
            get
            {
                IScreenViewModel dialogOrView = null;

                if (_currentDialog != null)
                {
                    dialogOrView = _currentDialog.ViewModel as IScreenViewModel;
                }
                else
                {
                    if (Current != null)
                    {
                        dialogOrView = Current.ViewModel as IScreenViewModel;
                    }
                }

                if (dialogOrView?.SelectOkCommand != null)
                {
                    return dialogOrView.SelectOkCommand;
                }

                return _selectOkCommand ?? (_selectOkCommand = new RelayCommand(SelectOk, CanSelectOk, false));
            }
        }

        /// <summary>
        /// The overlay alone is enough to count as having a view.
        /// </summary>
        public bool HasView
        {
            get { return Current != null || _currentDialog != null || _notifications.IsVisible; }
        }

        public bool HasDialog
        {
            get { return _currentDialog != null; }
        }

        /// <summary>
        /// The dialog's message wins over the screen's when both exist.
        /// </summary>
        public ScreenChangeMessage CurrentScreen
        {
            get
            {
                return _currentDialog?.Message ?? Current?.Message;
            }
        }

        /// <summary>
        /// NavigateHome compares this count with HomeIsOnStack to decide when to stop, and HideView
        /// checks it before discarding queued screens.
        /// </summary>
        public int ViewStackCount
        {
            get
            {
                // Counts the current screen, the current dialog, a visible overlay, and every
                // queued dialog and screen. For example, a current screen, a visible overlay, two
                // queued dialogs and one queued screen give 1 + 1 + 2 + 1 = 5.
                var count = (Current != null ? 1 : 0) + (_currentDialog != null ? 1 : 0);

                if (_notifications.IsVisible)
                {
                    count++;
                }

                foreach (var m in _dialogMessages)
                {
                    count += m.Value.Count;
                }

                foreach (var m in _messages)
                {
                    count += m.Value.Count;
                }

                return count;
            }
        }

        /// <summary>
        /// The order is: current dialog, queued dialogs, current screen, then queued screens.
        /// Queued entries are grouped by the numeric order of their priority key and keep list
        /// order inside each group.
        /// </summary>
        public IReadOnlyList<ScreenChangeMessage> Stack
        {
            get
            {
                var stack = new List<ScreenChangeMessage>();

                if (_currentDialog != null)
                {
                    stack.Add(_currentDialog.Message);
                }

                stack.AddRange(_dialogMessages.OrderBy(v => v.Key).SelectMany(m => m.Value.Select(r => r.Message)));

                if (Current != null)
                {
                    stack.Add(Current.Message);
                }

                stack.AddRange(_messages.OrderBy(v => v.Key).SelectMany(m => m.Value.Select(r => r.Message)));

                return stack;
            }
        }

        public event EventHandler InvalidateTitle;

        public bool IsNotificationVisible => this._notifications.IsVisible;

        /// <summary>
        /// Only the current screen supplies a title; a dialog or overlay alone gives false with a
        /// null title, as does a screen whose view model isn't ITitledScreenViewModel.
        /// </summary>
        public bool TryGetViewTitle(out string title)
        {
            if (!HasView)
            {
                title = null;
                return false;
            }

            var titleView = Current?.ViewModel as ITitledScreenViewModel;
            if (titleView != null)
            {
                title = titleView.Title;
                return true;
            }

            title = null;
            return false;
        }

        private bool CanSelectOk()
        {
            return false;
        }

        /// <summary>
        /// Backs the fallback SelectOkCommand; invoking it throws, and CanSelectOk keeps the
        /// command disabled.
        /// </summary>
        protected virtual void SelectOk()
        {
            throw new InvalidOperationException();
        }

        private void NavigateNext()
        {
        }

        private bool CanNavigateNext()
        {
            return false;
        }

        /// <summary>
        /// Lets the owner announce shutdown; the host itself only raises Closing.
        /// </summary>
        public void NotifyClosing()
        {
            RaiseClosing();
        }

        public event EventHandler Closing;
        public event EventHandler ScreenChanged;

        /// <summary>
        /// Forwards the mapping to the factory, which GetViewType later uses to resolve views for
        /// this view model type.
        /// </summary>
        public void Register<TViewModel, TView>()
            where TViewModel : ViewModelBase
            where TView : IView
        {
            _factory.Register<TViewModel, TView>();
        }

        /// <summary>
        /// Uses the same priority rule as screens, but compares against _currentDialog and the
        /// dialog queues. There is no already-visible check, and IsReshow is set only when the
        /// message already holds a cached view.
        /// </summary>
        private void ShowDialog(ScreenRequest request)
        {
            var viewModel = request.ViewModel;

            if (_currentDialog != null)
            {
                if (request.Message.Priority <= _currentDialog.Message.Priority)
                {
                    _dialogMessages[_currentDialog.Message.Priority].Insert(0, _currentDialog);
                    _logger.InfoFormatted("Replacing existing overlay {0}:{1} with {2}:{3}",
                        _currentDialog.Message.GetViewModelType(), _currentDialog.Message.GetHashCode(),
                        viewModel.GetType(), request.Message.GetHashCode());
                }
                else
                {
                    _logger.InfoFormatted("The current dialog {0} has a higher priority than {1}",
                        _currentDialog.ViewModel, viewModel);
                    _dialogMessages[request.Message.Priority].Add(request);
                    return;
                }
            }

            IView view;

            if (request.Message.View == null)
            {
                var viewType = _factory.GetViewType(viewModel);
                if (viewType == null)
                {
                    throw new NullReferenceException(
                        $"Failed to find a view type for view model '{viewModel}'.  Make sure type is registered or follows naming convention.");
                }

                // Created once per message and cached, so a dialog promoted after a hide reuses
                // its view.
                view = request.Message.View = _factory.GetView(viewType);
            }
            else
            {
                view = request.Message.View;
                request.IsReshow = true;
            }

            if (view.DataContext == null)
            {
                view.DataContext = viewModel;
            }

            // If we inject a wrapper, we need to provide the underlying view to the presenter
            object targetView = view;
            if (view is ViewWrapper)
            {
                targetView = ((ViewWrapper) view).View;
            }

            _presenter.ShowDialog(targetView, request);
            // Recorded only after the presenter accepts the view.
            _currentDialog = request;
        }

        /// <summary>
        /// Checks High, then Normal, then Low, and removes the returned request from its queue.
        /// </summary>
        private ScreenRequest GetNextMessage()
        {
            return
                GetNextMessage(NotificationPriority.High) ?? GetNextMessage(NotificationPriority.Normal) ??
                GetNextMessage(NotificationPriority.Low);
        }

        /// <summary>
        /// Same promotion order as for screens, applied to the dialog queues.
        /// </summary>
        private ScreenRequest GetNextDialogMessage()
        {
            return
                GetNextDialogMessage(NotificationPriority.High) ??
                GetNextDialogMessage(NotificationPriority.Normal) ??
                GetNextDialogMessage(NotificationPriority.Low);
        }

        private ScreenRequest GetNextDialogMessage(NotificationPriority priority)
        {
            if (_dialogMessages[priority].Count > 0)
            {
                var screenRequest = _dialogMessages[priority][0];
                _dialogMessages[priority].RemoveAt(0);
                return screenRequest;
            }

            return null;
        }

        private ScreenRequest GetNextMessage(NotificationPriority priority)
        {
            if (_messages[priority].Count > 0)
            {
                var screenRequest = _messages[priority][0];
                _messages[priority].RemoveAt(0);
                return screenRequest;
            }
            
            return null;
        }

        /// <summary>
        /// The visible dialog is matched by message, not by request object. A queued dialog is
        /// matched first by request, then by message. If two requests carry the same message, the
        /// queued one is found through FirstOrDefault; if none matches, Remove(null) returns false.
        /// </summary>
        private bool HideDialog(ScreenRequest screenRequest)
        {
            if (_currentDialog == null || _currentDialog.Message != screenRequest.Message)
            {
                if (!_dialogMessages[screenRequest.Message.Priority].Remove(screenRequest))
                {
                    if (_dialogMessages[screenRequest.Message.Priority].Count > 0)
                    {
                        var realMessage =
                            _dialogMessages[screenRequest.Message.Priority].FirstOrDefault(
                                s => s.Message == screenRequest.Message);
                        _logger.Warn(
                            $"Found matching screen request message that came via a different screen request");
                        return _dialogMessages[screenRequest.Message.Priority].Remove(realMessage);
                    }
                    // Nothing matched in the queue, so the method falls through to return false.
                    _logger.WarnFormatted(
                        "Received a hide message from {0}:{1}:{2} that wasn't found and isn't currently visible. {3} exist",
                        screenRequest.Message, screenRequest.Message.GetHashCode(),
                        screenRequest.Message.GetViewModelType().Name, _messages[screenRequest.Message.Priority].Count);
                }
                else
                {
                    _logger.Debug("Hiding dialog message " + screenRequest.Message?.GetViewModelType().Name + " that was in the back stack");
                    return true;
                }
            }
            else
            {
                // The next queued dialog, if any, is presented at once through ShowDialog.
                _currentDialog = null;
                _presenter.HideDialog(screenRequest);
                var next = GetNextDialogMessage();

                if (next != null)
                {
                    ShowDialog(next);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// IsBackRequired on the current message overrides everything, even a visible overlay.
        /// Otherwise the overlay blocks back navigation, as does IsBackPrevented on the dialog or
        /// screen. With neither a dialog nor a screen visible, the answer is false.
        /// </summary>
        private bool CanNavigateBack()
        {
            if (CurrentScreen?.IsBackRequired ?? false)
            {
                return true;
            }

            if (IsNotificationVisible)
            {
                return false;
            }

            if (_currentDialog != null || Current != null)
            {
                if (_currentDialog != null && _currentDialog.Message.IsBackPrevented)
                {
                    return false;
                }

                if (Current != null && Current.Message.IsBackPrevented)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        private void NavigateBack()
        {
            NavigateBack(null);
        }

        /// <summary>
        /// Targets the dialog, then the current screen, then a screen taken from the queue. A
        /// queued screen taken here is no longer in its queue, so HideView reports false for it
        /// unless navigatingHome is true. Outside home navigation, an IScreenViewModel may handle
        /// the back step and make this return null. A null return means the view model handled it,
        /// false means nothing was hidden, and true means a hide succeeded.
        /// </summary>
        private bool? NavigateBack(BackNavigationArgs args, bool navigatingHome = false)
        {
            var request = _currentDialog ?? Current ?? GetNextMessage();

            if (request == null)
            {
                _logger.Warn("Nothing to navigate back on. CLOSE APP?");
                return false;
            }

            if (!navigatingHome)
            {
                var viewModel = request.ViewModel as IScreenViewModel;
                if (viewModel != null && viewModel.CanNavigateBack())
                {
                    if (args == null)
                    {
                        args = new BackNavigationArgs();
                    }

                    viewModel.OnNavigateBack(args);

                    if (args.Handled)
                    {
                        _logger.DebugFormatted("Back navigation handled by {0}", viewModel);
                        return null;
                    }
                }
            }

            return HideView(request, navigatingHome);
        }

        /// <summary>
        /// Repeats back navigation with one shared args object. It stops when the count reaches the
        /// home level, aborts on false, and gives up after five null results in a row.
        /// </summary>
        public bool NavigateHome()
        {
            var args = new BackNavigationArgs();
            var consecutiveUnknownIterations = 0;

            while (ViewStackCount > (HomeIsOnStack ? 1 : 0))
            {
                var success = NavigateBack(args, navigatingHome: true);

                if (success == false)
                {
                    _logger.Warn("Failed to navigate back when navigating home");
                    return false;
                }

                if (success == null)
                {
                    consecutiveUnknownIterations++;
                    _logger.Warn("Back navigation was indeterminant");
                    if (consecutiveUnknownIterations > 4)
                    {
                        _logger.Error("Failed to navigate home");
                        return false;
                    }
                    continue;
                }

                // Any definite success resets the run of indeterminate results.
                consecutiveUnknownIterations = 0;
            }

            InvalidateCommands();
            return true;
        }

        protected virtual void RaiseClosing()
        {
            Closing?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void RaiseScreenChanged()
        {
            ScreenChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Public so callers outside the host can force title listeners to re-read Title.
        /// </summary>
        public virtual void RaiseInvalidateTitle()
        {
            InvalidateTitle?.Invoke(this, EventArgs.Empty);
        }
    }
}
