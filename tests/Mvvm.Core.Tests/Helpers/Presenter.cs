using System.Collections.Generic;

namespace Mvvm.Core.Tests.Helpers
{
    /// <summary>
    /// Test helper: the view presenter the view host puts its views into; it keeps the screen, the
    /// dialog and the notification overlay it was last given.
    /// </summary>
    public class Presenter : IViewPresenter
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

    /// <summary>
    /// Test helper: the view the view factory creates for every view model; it only holds its data
    /// context.
    /// </summary>
    public class View : IView
    {
        public object DataContext { get; set; }
    }
}
