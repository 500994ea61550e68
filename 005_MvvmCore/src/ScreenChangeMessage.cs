using System;
using GalaSoft.MvvmLight;

namespace Mvvm.Core
{
    /// <summary>
    /// Represents the base class for screen change messages.
    /// </summary>
    public abstract class ScreenChangeMessage : IViewNavigationControl
    {
        /// <summary>
        /// Internal so that concrete messages come only from the generic subclass; defaults to the
        /// Application context and a fresh view model instance.
        /// </summary>
        internal ScreenChangeMessage()
        {
            ViewContext = ViewContext.Application;
            NewInstance = true;
        }

        /// <summary>
        /// Gets or sets the view context for this screen change request.
        /// </summary>
        /// <value>
        /// The view context.
        /// </value>
        public ViewContext ViewContext { get; set; }

        /// <summary>
        /// Indicates the view needs to create a new instance of the view model instead of using the existing one.
        /// </summary>
        public bool NewInstance { get; set; }

        private IView _view;

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <value>
        /// The view.
        /// </value>
        public IView View
        {
            // A strong reference is kept while shown; after OnHidden clears it, the view stays
            // reachable only while something else holds it.
            get
            {
                if (_view != null)
                {
                    return _view;
                }
                IView target;
                if (_viewWeak != null && _viewWeak.TryGetTarget(out target))
                {
                    return target;
                }
                return null;
            }
            // Sets both references, so the weak one always tracks the latest view, including null.
            internal set
            {
                _view = value;
                if (_viewWeak == null)
                {
                    _viewWeak = new WeakReference<IView>(value);
                    return;
                }
                _viewWeak.SetTarget(value);
            }
        }

        private WeakReference<IView> _viewWeak;
        private bool _isShowing;

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public ScreenRequestType Type { get; set; }

     
        /// <summary>
        /// Gets or sets the notification priority.
        /// </summary>
        /// <value>
        /// The priority.
        /// </value>
        public Notification.NotificationPriority Priority { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this should override the default back key behavior (which is individual per implementation).
        /// </summary>
        /// <value>
        ///   <c>true</c> if back functionality is prevented; otherwise, <c>false</c>.
        /// </value>
        public bool IsBackPrevented { get; set; }

        /// <summary>
        /// Gets or sets the animation.
        /// </summary>
        /// <value>
        /// The animation.
        /// </value>
        public AnimationType Animation { get; set; }

        /// <summary>
        /// Allow a view model to cancel the navigation request temporarily until a set condition is met (i.e.: model is loaded).
        /// </summary>
        public bool IsNavigationPrevented { get; set; }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Hide()
        {
            // Repeated Hide calls before OnHidden send only one hide request, since OnHidden
            // resets the flag.
            if (IsHideRequested)
            {
                return;
            }
            IsHideRequested = true;
            ScreenChangerHub.SendHideScreenRequest(this);
        }

        /// <summary>
        /// Indicates the closing of this instance has been requested.
        /// </summary>
        public bool IsHideRequested { get; private set; }

        /// <summary>
        /// Shows this screen change message.
        /// </summary>
        public void Show()
        {
            // Clears the hide flag so a later Hide sends again even if the earlier hide never
            // completed.
            IsHideRequested = false;
            ScreenChangerHub.SendShowScreenRequest(this);
        }

        /// <summary>
        /// Shows the view for <typeparamref name="T" /> with the default back behavior and animations.
        /// </summary>
        /// <typeparam name="T">View model for the screen.</typeparam>
        /// <param name="context">The context.</param>
        /// <param name="viewModel">The view model.</param>
        public static ScreenChangeMessage<T> Show<T>(ViewContext context, T viewModel = default(T))
            where T : ViewModelBase, IScreenViewModel
        {
            var generic = new ScreenChangeMessage<T>(viewModel, context);
            generic.Show();
            return generic;
        }

        /// <summary>
        /// Sent when the view model is being invalidated.
        /// </summary>
        public event EventHandler Invalidate;
        /// <summary>
        /// Sent when the view has been hidden.
        /// </summary>
        public event EventHandler Hidden;

        protected virtual void RaiseHidden()
        {
            Hidden?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Issue the invalidation request.
        /// </summary>
        public virtual void RaiseInvalidate()
        {
            Invalidate?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when a view need to be hidden, should perform cleanup if required.
        /// </summary>
        protected internal virtual void OnHidden(IViewNavigation viewHost)
        {
            // Resets the flag before raising Hidden so handlers can call Hide or Show again on
            // this message.
            IsHideRequested = false;
            RaiseHidden();
            // Drops only the strong reference; View can still return the target through the weak
            // reference.
            _view = null;
        }

        /// <summary>
        /// A property that shows whether or not the view is being shown by a reshow event.
        /// </summary>
        public bool IsReshow { get; private set; }
        /// <summary>
        /// Called when a view is shown.
        /// </summary>
        /// <param name="viewHost">The view host.</param>
        /// <param name="viewModel"></param>
        /// <param name="isReshow">Indicates whether the view is being reshown.</param>
        protected internal virtual void OnShow(IViewNavigation viewHost, ViewModelBase viewModel, bool isReshow)
        {
            IsReshow = isReshow;
            IsShowing = true;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is showing.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is showing; otherwise, <c>false</c>.
        /// </value>
        public bool IsShowing
        {
            get { return _isShowing; }
            protected set
            {
                // Raises IsShowingChanged only on an actual change, so repeated shows or hides
                // notify once.
                if (_isShowing != value)
                {
                    _isShowing = value;
                    RaiseIsShowingChanged();
                }
            }
        }

        /// <summary>
        /// An event that is sent when <see cref="IsShowing"/> has changed.
        /// </summary>
        public event EventHandler<EventArgs> IsShowingChanged;

        public abstract Type GetViewModelType();
        public abstract ViewModelBase GetViewModel();
        ViewModelBase IViewNavigationControl.ViewModel { get; set; }

        IView IViewNavigationControl.View
        {
            get { return View; }
            set { View = value; }
        }

        public bool IsBackRequired { get; set; }

        protected virtual void RaiseIsShowingChanged()
        {
            IsShowingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Explicit implementation sets IsShowing to false before the overridable OnHidden runs, so
        /// overrides cannot skip it.
        /// </summary>
        void IViewNavigationControl.OnHidden(IViewNavigation viewHost)
        {
            IsShowing = false;
            OnHidden(viewHost);
        }

        /// <summary>
        /// Stores the view model first so overrides of OnShow already see it through GetViewModel.
        /// </summary>
        void IViewNavigationControl.OnShow(IViewNavigation viewHost, ViewModelBase viewModel, bool isReshow)
        {
            ((IViewNavigationControl) this).ViewModel = viewModel;
            OnShow(viewHost, viewModel, isReshow);
        }
    }

    public class ScreenChangeMessage<T> : ScreenChangeMessage
        where T : ViewModelBase, IScreenViewModel
    {
        public ScreenChangeMessage(T viewmodel, ViewContext context)
        {
            ViewModel = viewmodel;
            ViewContext = context;
        }

        public ScreenChangeMessage(ViewContext context)
        {
            ViewContext = context;
        }

        public T ViewModel
        {
            // The cast throws if a view model of another type was stored through the interface.
            get { return (T) GetViewModel(); }
            protected set { ((IViewNavigationControl) this).ViewModel = value; }
        }

        public override Type GetViewModelType()
        {
            return typeof(T);
        }

        public override ViewModelBase GetViewModel()
        {
            return ((IViewNavigationControl) this).ViewModel;
        }

        /// <summary>
        /// Narrows the host's view model to T; a mismatched type throws InvalidCastException after
        /// IsShowing is already true.
        /// </summary>
        protected internal override void OnShow(IViewNavigation viewHost, ViewModelBase viewModel, bool isReshow)
        {
            base.OnShow(viewHost, viewModel, isReshow);
            ViewModel = (T) viewModel;
        }
    }
}
