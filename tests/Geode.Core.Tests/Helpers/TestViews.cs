using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Mvvm.Core;

namespace Geode.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: stands in for the platform's views (the Android fragments in the app). It only
    /// holds its data context, the view model shown.
    /// </summary>
    public class TestView : IView
    {
        public object DataContext { get; set; }
    }

    /// <summary>
    /// Test helper: the view factory of the view host, giving a <see cref="TestView"/> for every
    /// view model.
    /// </summary>
    public class TestViewFactory : IViewFactory
    {
        public IView GetView<TOut>() where TOut : IView
        {
            return new TestView();
        }

        public IView GetView(Type viewType)
        {
            return new TestView();
        }

        public IView GetView(ICleanup viewModel)
        {
            return new TestView();
        }

        public IView GetViewForViewModel<TViewModel>() where TViewModel : ICleanup
        {
            return new TestView();
        }

        public void Register<TViewModel, TView>() where TViewModel : ICleanup where TView : IView
        {
        }

        public Type GetViewType(ICleanup viewModel)
        {
            return typeof(TestView);
        }
    }

    /// <summary>
    /// Test helper: the presenter the view host puts its views into (the main activity in the app);
    /// it keeps the screen, the dialog and the notification overlay it was last given.
    /// </summary>
    public class TestPresenter : IViewPresenter
    {
        public object Content { get; private set; }

        public object DialogContent { get; private set; }

        public object NotificationContent { get; set; }

        public IList<string> ViewAssemblies => null;

        public void ShowView(object nativeView, ScreenRequest request)
        {
            Content = nativeView;
        }

        public void ShowDialog(object nativeView, ScreenRequest request)
        {
            DialogContent = nativeView;
        }

        public void HideView(ScreenRequest request)
        {
            Content = null;
        }

        public void HideDialog(ScreenRequest request)
        {
            DialogContent = null;
        }
    }
}
