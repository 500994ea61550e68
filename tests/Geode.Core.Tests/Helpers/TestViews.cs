using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Mvvm.Core;
using Mvvm.Core.Tests.Helpers;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: the view factory of the view host, giving a <see cref="View"/> for every
    /// view model.
    /// </summary>
    public class TestViewFactory : IViewFactory
    {
        public IView GetView<TOut>() where TOut : IView
        {
            return new View();
        }

        public IView GetView(Type viewType)
        {
            return new View();
        }

        public IView GetView(ICleanup viewModel)
        {
            return new View();
        }

        public IView GetViewForViewModel<TViewModel>() where TViewModel : ICleanup
        {
            return new View();
        }

        public void Register<TViewModel, TView>() where TViewModel : ICleanup where TView : IView
        {
        }

        public Type GetViewType(ICleanup viewModel)
        {
            return typeof(View);
        }
    }
}
