/*
 * Declares two contracts that pair views with view models. One resolves or registers IView
 * instances by view type or by view model, and the other hands out ICleanup view models together
 * with a ViewContext.
 */
using System;
using GalaSoft.MvvmLight;

namespace Mvvm.Core
{
    public interface IViewFactory
    {
        IView GetView<TOut>() where TOut : IView;
        IView GetView(Type viewType);
        IView GetView(ICleanup viewModel);
        IView GetViewForViewModel<TViewModel>() where TViewModel : ICleanup;
        void Register<TViewModel, TView>() where TViewModel : ICleanup where TView : IView;
        Type GetViewType(ICleanup viewModel);
    }

    public interface IViewModelLocator
    {
        T GetFromKernel<T>(ViewContext context, bool newInstance = true, Func<T, ViewContext> onCreateAction = null) where T : ICleanup;
        ICleanup GetFromKernel(Type viewModelType, ViewContext context, bool newInstance = true, Func<ICleanup, ViewContext> onCreateAction = null);
        ViewContext GetViewContext(GalaSoft.MvvmLight.ICleanup viewModel);
        /// <summary>
        /// Maps service type T to implementation T1, which must be a class deriving from T.
        /// </summary>
        void Bind<T, T1>() where T : ICleanup where T1 : class, T, ICleanup;
    }
}
