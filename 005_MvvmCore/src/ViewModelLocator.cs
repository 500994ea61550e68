/*
 * Acts as the application's single view model resolver and cache. View models come from the shared
 * service container, optionally through an interface-to-implementation binding, and are stored
 * under a key of view context, instance token and concrete type. Show and hide requests from
 * ScreenChangerHub are answered by resolving the request's view model and handing the request to
 * the view host. View-context cleaning events clean up and evict the cached models of that
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;

namespace Mvvm.Core {
    public class ViewModelLocator : IDisposable, IViewModelLocator {
        private IViewNavigation _viewHost;

        /// <summary>
        /// Maps a requested view model type to the concrete type to resolve; filled by Bind.
        /// </summary>
        private readonly Dictionary<Type, Type> _mappings = new Dictionary<Type, Type>();

        /// <summary>
        /// Cached view models; ViewModelKey equality lets an Any-context key match any entry of the
        /// same type.
        /// </summary>
        private readonly Dictionary<ViewModelKey, ICleanup> _viewModels =
            new Dictionary<ViewModelKey, ICleanup>();

        public ViewModelLocator(IAppServiceContainer container) {
            Logger = container.Get<ILog>();
            ViewContextHub.ViewContextCleaning += WhenViewContextIsCleaning;
            ScreenChangerHub.ShowScreenRequested += WhenShowScreenRequested;
            ScreenChangerHub.HideScreenRequested += WhenHideScreenRequested;
            Notification.WorkingMessage.Logger = Logger;
            // Container is static and set only here, so constructing a second locator throws.
            if (Container != null) {
                throw new InvalidOperationException("Only 1 View Model locator instance should be created.");
            }
            Container = container;
        }

        protected ILog Logger { get; }

        /// <summary>
        /// Resolved from the container on first use and kept until Dispose clears it.
        /// </summary>
        public IViewNavigation ViewHost => _viewHost ?? (_viewHost = Container.Get<IViewNavigation>());

        public static IAppServiceContainer Container { get; private set; }

        public void Dispose() {
            ViewContextHub.ViewContextCleaning -= WhenViewContextIsCleaning;
            ScreenChangerHub.ShowScreenRequested -= WhenShowScreenRequested;
            ScreenChangerHub.HideScreenRequested -= WhenHideScreenRequested;
            _viewHost = null;
            Cleanup();
            Container.Dispose();
        }

        public void Bind<T, T1>() where T : ICleanup where T1 : class, ICleanup, T {
            // The first binding for a type wins; later Bind calls for the same T are ignored
            // rather than replacing it.
            if (_mappings.ContainsKey(typeof(T))) {
                return;
            }

            _mappings.Add(typeof(T), typeof(T1));
        }

        public T GetFromKernel<T>(ViewContext context, bool newInstance = true,
            Func<T, ViewContext> onCreateAction = null) where T : ICleanup {
            // Adapts the typed callback to the untyped overload by casting the created view model
            // back to T.
            Func<ICleanup, ViewContext> action = null;
            if (onCreateAction != null) {
                action = vm => onCreateAction.Invoke((T) vm);
            }
            return (T) GetFromKernel(typeof(T), context, newInstance, action);
        }

        public ICleanup GetFromKernel(Type viewModelType, ViewContext context, bool newInstance = true,
            Func<ICleanup, ViewContext> onCreateAction = null) {
            // A fresh token keeps the key from equalling any earlier entry stored under a specific
            // context, so a new view model is created. Guid.Empty lets repeated calls share one
            // instance: two calls for type X in context C with newInstance false return the same
            // object.
            var token = newInstance ? Guid.NewGuid() : Guid.Empty;
            // Keys use the bound concrete type, so requests for an interface and for its
            // implementation share cache entries.
            var actualViewModelType = _mappings.ContainsKey(viewModelType) ? _mappings[viewModelType] : viewModelType;
            var key = new ViewModelKey(context, token, actualViewModelType);
            if (_viewModels.ContainsKey(key)) {
                return _viewModels[key];
            }

            // An Any-context key hashes by type alone, while stored keys also hash context and
            // token, so the dictionary lookup above generally misses them. This linear scan uses
            // Equals, which treats Any as matching every context and token, and it returns the
            // first cached view model of that type.
            if (context == ViewContext.Any) {
                // search thru all the current models
                foreach (var item in _viewModels) {
                    if (!item.Key.Equals(key)) {
                        continue;
                    }
                    return item.Value;
                }
            }

            var viewModel = (ICleanup) Container.Get(actualViewModelType);
            // View models for the None context are handed back without being cached.
            if (context == ViewContext.None) {
                return viewModel;
            }
            if (context == ViewContext.Any) {
                if (onCreateAction == null) {
                    throw new InvalidOperationException(
                        "If the ANY context is being used it must provide an on create action that returns the default view context.  The context is not assumed.");
                }
                // For Any, the callback decides which context the new view model is stored under;
                // for other contexts its return value is ignored.
                key = new ViewModelKey(onCreateAction(viewModel), token, actualViewModelType);
            } else if (onCreateAction != null) {
                onCreateAction(viewModel);
            }
            _viewModels.Add(key, viewModel);

            return viewModel;
        }

        /// <summary>
        /// Finds the context by a linear scan that compares cached view models with Equals,
        /// returning null for null input or for a view model that is not cached.
        /// </summary>
        public ViewContext GetViewContext(ICleanup viewModel) {
            if (viewModel == null) {
                return null;
            }

            if (_viewModels == null) {
                return null;
            }

            foreach (var item in _viewModels) {
                if (!item.Value.Equals(viewModel)) {
                    continue;
                }

                return item.Key.Context;
            }
            return null;
        }

        private void WhenShowScreenRequested(object sender, ScreenRequest e) {
            OnShowScreenRequested(sender, e);
        }

        protected virtual void OnShowScreenRequested(object sender, ScreenRequest screenRequest) {
            // Fallback order: a view model already on the request, then one supplied by the
            // message, then one resolved from the container under the message's context
            // (Application when it has none) with its NewInstance flag.
            screenRequest.ViewModel = screenRequest.ViewModel ??
                                      screenRequest.Message.GetViewModel() ??
                                      (ViewModelBase) GetFromKernel(screenRequest.Message.GetViewModelType(),
                                          screenRequest.Message.ViewContext??ViewContext.Application,
                                          screenRequest.Message.NewInstance);
            
            ViewHost.ShowView(screenRequest);
        }
        
        private void WhenHideScreenRequested(object sender, ScreenRequest e) {
            OnHideScreenRequested(sender, e);
        }

        protected virtual void OnHideScreenRequested(object sender, ScreenRequest screenRequest) {
            ViewHost.HideView(screenRequest);
        }

        /// <summary>
        /// Cleans up every cached view model, empties the cache, disposes the shared container and
        /// cleans up the working notifications; Dispose calls this after unsubscribing from the
        /// hubs.
        /// </summary>
        public virtual void Cleanup() {
            foreach (var item in _viewModels.Values) {
                // ReSharper disable once ConstantConditionalAccessQualifier
                item?.Cleanup();
            }

            _viewModels.Clear();
            // ReSharper disable once ConstantConditionalAccessQualifier
            Container?.Dispose();
            Notification.WorkingMessage.Cleanup();
        }

        #region private View Model Key class

        /// <summary>
        /// Cache key pairing a view context, an instance token and a concrete view model type.
        /// </summary>
        private class ViewModelKey
        {
            private readonly ViewContext _context;
            private readonly Guid _token;
            private readonly Type _type;

            public ViewModelKey(ViewContext context, Guid token, Type type)
            {
                if (type == null) {
                    throw new ArgumentNullException(nameof(type));
                }
                _context = context;
                _token = token;
                _type = type;
            }

            public ViewContext Context => _context;

            public override int GetHashCode()
            {
#pragma warning disable RECS0025 // Non-readonly field referenced in 'GetHashCode()'
                // An Any key hashes by type alone so that its hash agrees with keys of every
                // context it can equal; other keys mix the context, token and type hashes with
                // multiply-by-397 steps.
                return _context == ViewContext.Any ? _type.GetHashCode() : ((_context.GetHashCode() * 397) ^ _token.GetHashCode()) * 397 ^ (_type?.GetHashCode() ?? 0);
#pragma warning restore RECS0025 // Non-readonly field referenced in 'GetHashCode()'
            }

            public static bool operator ==(ViewModelKey left, ViewModelKey right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(ViewModelKey left, ViewModelKey right)
            {
                return !Equals(left, right);
            }

            public override bool Equals(object obj)
            {
                if (obj == null) {
                    return false;
                }
                if (ReferenceEquals(this, obj)) {
                    return true;
                }
                if (obj.GetType() != GetType()) {
                    return false;
                }
                return Equals((ViewModelKey) obj);
            }

            #region Overrides of Object

            public override string ToString()
            {
                return $"{_context}, {_type} -- {_token}";
            }

            #endregion

            private bool Equals(ViewModelKey other)
            {
                // Types are compared by reference, which identifies the runtime type. If either
                // side's context is Any, the token is ignored and only the type must match;
                // otherwise context and token must both be equal.
                if (!ReferenceEquals(_type, other._type)) {
                    return false;
                }
                if (_context == ViewContext.Any || other.Context == ViewContext.Any) {
                    return true;
                }

                return _context == other.Context && _token.Equals(other._token);
            }
        }

        #endregion

        #region Context cleanup

        private void CleanSpecificContext(ViewContext viewContext) {
            // Matching keys are gathered first and removed afterward, because removing from the
            // dictionary while enumerating its keys would throw.
            var keysToRemove = new List<ViewModelKey>();
            foreach (var key in _viewModels.Keys.Where(key => key.Context == viewContext)) {
                _viewModels[key].Cleanup();
                keysToRemove.Add(key);
            }

            foreach (var key in keysToRemove) {
                _viewModels.Remove(key);
            }
        }

        private void CleanUpContext(ViewContext viewContext) {
            // Cleaning the Application context cleans up and drops every cached view model,
            // whatever its own context.
            if (viewContext == ViewContext.Application) {
                foreach (var vm in _viewModels.Values) {
                    vm.Cleanup();
                }

                _viewModels.Clear();

                return;
            }

            // Cleaning CleanOnMain also removes the entries whose stored context is Any, before
            // cleaning its own entries.
            if (viewContext == ViewContext.CleanOnMain) {
                CleanSpecificContext(ViewContext.Any);
            }

            CleanSpecificContext(viewContext);
        }

        private void WhenViewContextIsCleaning(object sender, ViewContext viewContext) {
            CleanUpContext(viewContext);
        }

        #endregion
    }
}
