/*
 * Resolves a view type for a view model type and creates it through its parameterless constructor.
 * Explicit registrations win; otherwise a name is derived by replacing "ViewModel" with "View" and
 * looked up in a cache of earlier hits or with Type.GetType, and as a last resort the exported
 * types of the presenter's view assemblies are scanned by name. Resolved types and loaded
 * assemblies are cached per factory instance. Objects that don't implement IView come back wrapped
 * in ViewWrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight;


namespace Mvvm.Core
{
    /// <summary>
    /// Manages the creation of views 
    /// </summary>
    public class ViewFactory : IViewFactory
    {
        /// <summary>
        /// Loaded view assemblies keyed by the name string from the presenter, so each is loaded
        /// once per factory.
        /// </summary>
        private readonly Dictionary<string, Assembly> _assemblyCache = new Dictionary<string, Assembly>();

        private readonly ILog _logger;
        private readonly IViewPresenter _presenter;

        /// <summary>
        /// Explicit mappings from Register, checked before any name-based lookup.
        /// </summary>
        private readonly Dictionary<Type, Type> _viewModelToView = new Dictionary<Type, Type>();
        /// <summary>
        /// Resolved view types keyed by view type name; entries are added only after a successful
        /// lookup.
        /// </summary>
        private readonly Dictionary<string, Type> _viewTypeCache = new Dictionary<string, Type>();

        public ViewFactory(IViewPresenter presenter, ILog logger)
        {
            _presenter = presenter;
            _logger = logger;
        }

        protected ILog Logger => _logger;

        public virtual IView GetView<TOut>() where TOut : IView
        {
            return GetView(typeof(TOut));
        }

        public virtual IView GetView(Type viewType)
        {
            // A null type yields null without throwing; Activator.CreateInstance needs a public
            // parameterless constructor and throws otherwise.
            object implemented = viewType != null ? Activator.CreateInstance(viewType) : null;

            if (implemented is IView)
            {
                return (IView)implemented;
            }
            if (implemented != null)
            {
                Logger.WarnFormatted("View {0} does not implement IView", implemented);
                return new ViewWrapper(implemented);
            }

            Logger.WarnFormatted("Failed to find view for {0}", viewType);
            return null;
        }

        public IView GetView(ICleanup viewModel)
        {
            Type type = GetViewType(viewModel);

            return GetView(type);
        }

        public IView GetViewForViewModel<TViewModel>() where TViewModel : ICleanup
        {
            Type viewModelType = typeof(TViewModel);

            Type viewType = GetViewType(viewModelType);

            return GetView(viewType);
        }

        /// <summary>
        /// Register a view with an explicit mapping.
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <typeparam name="TView"></typeparam>
        public void Register<TViewModel, TView>()
            where TViewModel : ICleanup
            where TView : IView
        {
            Type viewModelType = typeof(TViewModel);


            // Registering the same pair again is a no-op; mapping the view model type to a
            // different view throws.
            if (_viewModelToView.ContainsKey(viewModelType))
            {
                if (_viewModelToView[viewModelType] != typeof(TView))
                {
                    throw new InvalidOperationException("ViewModel type was already registered previously");
                }
                return;
            }
            _viewModelToView.Add(typeof(TViewModel), typeof(TView));
        }

        public Type GetViewType(ICleanup viewModel)
        {
            Type viewModelType = viewModel.GetType();
            return GetViewType(viewModelType);
        }

        public Type GetViewType(ViewModelBase viewModel)
        {
            Type viewModelType = viewModel.GetType();
            return GetViewType(viewModelType);
        }

        private Type GetViewType(Type viewModelType)
        {
            Type viewType;
            string viewTypeName;
            if (_viewModelToView.ContainsKey(viewModelType))
            {
                viewType = _viewModelToView[viewModelType];
                viewTypeName = viewType.Name;
            }
            else
            {
                // Every occurrence is replaced: OrderViewModel becomes OrderView, and
                // ViewModelListViewModel becomes ViewListView.
                viewTypeName = viewModelType.Name.Replace("ViewModel", "View");
                // Type.GetType with a bare name finds only types outside any namespace, so
                // namespaced views fall through to the assembly scan unless already cached.
                viewType = _viewTypeCache.ContainsKey(viewTypeName)
                    ? _viewTypeCache[viewTypeName]
                    : Type.GetType(viewTypeName);
            }

            // Assemblies are tried in the presenter's order, and the scan stops at the first
            // assembly that yields a match.
            if (viewType == null && _presenter.ViewAssemblies != null)
            {
                foreach (string assemblyName in _presenter.ViewAssemblies)
                {
                    Assembly assembly = _assemblyCache.ContainsKey(assemblyName)
                        ? _assemblyCache[assemblyName]
                        : Assembly.Load(new AssemblyName(assemblyName));
                    if (!_assemblyCache.ContainsKey(assemblyName))
                    {
                        _assemblyCache.Add(assemblyName, assembly);
                    }

                    // Prefix matches come first, e.g. OrderView matches OrderViewPhone; the view
                    // model type is excluded because OrderViewModel also starts with OrderView.
                    foreach (Type view in assembly.ExportedTypes)
                    {
                        if (view != viewModelType && view.Name.StartsWith(viewTypeName))
                        {
                            viewType = view;
                            break;
                        }
                    }
                    // The looser pass accepts the name anywhere, e.g. PhoneOrderView, taking the
                    // first hit in ExportedTypes order.
                    if (viewType == null)
                    {
                        foreach (Type view in assembly.ExportedTypes)
                        {
                            if (view != viewModelType && view.Name.Contains(viewTypeName))
                            {
                                viewType = view;
                                break;
                            }
                        }
                    }
                    if (viewType != null)
                    {
                        break;
                    }
                }
            }
            // Failures aren't cached, so an unresolved view model repeats the whole scan on each
            // call.
            if (viewType == null)
            {
                _logger.ErrorFormatted("Failed to find view for {0}", viewModelType);
            }
            else
            {
                if (!_viewTypeCache.ContainsKey(viewTypeName))
                {
                    _viewTypeCache.Add(viewTypeName, viewType);
                }
            }
            return viewType;
        }
    }
}
