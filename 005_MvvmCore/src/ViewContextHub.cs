/*
 * Tracks one static current view context, starting at Application, and broadcasts context changes
 * and clean requests to static event subscribers on the caller's thread.
 */
using System;

namespace Mvvm.Core
{
    public static class ViewContextHub
    {
        private static ViewContext _currentContext = ViewContext.Application;

        public static ViewContext CurrentContext => _currentContext;

        public static void CleanViewContext(object sender, ViewContext context)
        {
            // Cleaning is raised before Cleaned, and neither event changes CurrentContext.
            RaiseViewContextCleaning(sender, context);
            RaiseViewContextCleaned(sender, context);
        }

        public static void ChangeViewContext(object sender, ViewContext context)
        {
            var previous = _currentContext;
            // The field is updated before the event fires, so handlers reading CurrentContext see
            // the new value; no check skips the event when the context is unchanged.
            _currentContext = context;
            RaiseCurrentViewContextChanged(sender, new ViewContextChangedEventArgs(previous, _currentContext));
        }

        public static event EventHandler<ViewContextChangedEventArgs> CurrentViewContextChanged;

        public static event EventHandler<ViewContext> ViewContextCleaning;


        private static void RaiseViewContextCleaning(object sender, ViewContext e)
        {
            ViewContextCleaning?.Invoke(sender, e);
        }

        public static event EventHandler<ViewContext> ViewContextCleaned;


        private static void RaiseViewContextCleaned(object sender, ViewContext e)
        {
            ViewContextCleaned?.Invoke(sender, e);
        }

        private static void RaiseCurrentViewContextChanged(object sender, ViewContextChangedEventArgs e)
        {
            CurrentViewContextChanged?.Invoke(sender, e);
        }
    }
}
