using System;
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace Mvvm.Core
{
    /// <summary>
    /// Navigation host that also manages the view stack, its title and closing.
    /// </summary>
    public interface IViewHost : IViewNavigation
    {
        ICommand SelectOkCommand { get; }

        void NotifyClosing();

        event EventHandler Closing;

        void Register<TViewModel, TView>()
            where TViewModel : ViewModelBase
            where TView : IView;

        /// <summary>
        /// Check to see if there are any views on the stack. If not then the UI can disable
        /// the closing of the main window.
        /// </summary>
        bool HasView { get; }

        /// <summary>
        /// Check to see if a notification can be seens by the uesr. If they are on the home page
        /// then the view in question is NOT visible
        /// </summary>
        bool IsNotificationVisible { get; }

        /// <summary>
        /// Returns false when no title is available; title is then not meaningful.
        /// </summary>
        bool TryGetViewTitle(out string title);

        int ViewStackCount { get; }

        event EventHandler InvalidateTitle;

        void RaiseInvalidateTitle();

        /// <summary>
        /// The result reports whether navigating home happened.
        /// </summary>
        bool NavigateHome();
    }

    /// <summary>
    /// Provides abstraction layer to the host provider control (UserControl)
    /// </summary>
    public interface IViewPresenter
    {
        object Content { get; }

        object DialogContent { get; }

        /// <summary>
        /// Unlike Content and DialogContent, this can be set by callers, which place notification
        /// views here.
        /// </summary>
        object NotificationContent { get; set; }

        IList<string> ViewAssemblies { get; }

        /// <summary>
        /// Add a view to be the current view on the stack.
        /// </summary>
        /// <param name="nativeView"></param>
        /// <param name="request"></param>
        void ShowView(object nativeView, ScreenRequest request);

        void ShowDialog(object nativeView, ScreenRequest request);

        void HideView(ScreenRequest request);

        void HideDialog(ScreenRequest request);
    }
}
