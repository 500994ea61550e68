using System;

namespace Mvvm.Core
{
    /// <summary>
    /// The hub class that facilities screen change requests.
    /// </summary>
    public static class ScreenChangerHub
    {
        /// <summary>
        /// A request to display/modal a screen has been requested.
        /// </summary>
        public static event EventHandler<ScreenRequest> ShowScreenRequested;

        /// <summary>
        /// A request to hide a screen has been requested.
        /// </summary>
        public static event EventHandler<ScreenRequest> HideScreenRequested;

        internal static void SendShowScreenRequest(ScreenChangeMessage screenMessage)
        {
            RaiseShowScreenRequest(screenMessage);
        }

        internal static void SendHideScreenRequest(ScreenChangeMessage screenMessage)
        {
            RaiseHideScreenRequest(new ScreenRequest(screenMessage));
        }

        /// <summary>
        /// With no handlers this returns before touching the application, so nothing is marshalled.
        /// </summary>
        private static void RaiseHideScreenRequest(ScreenRequest e)
        {
            var handler = HideScreenRequested;
            if (handler == null)
            {
                return;
            }
            // Marshals to the UI thread when an application is set; otherwise handlers run on the
            // calling thread.
            if (System.Mvvm.Current != null)
            {
                System.Mvvm.Current.InvokeOnUI(() => handler(null, e));
                return;
            }
            handler(null, e);
        }

        /// <summary>
        /// The sender here is the message itself, while hide requests pass a null sender.
        /// </summary>
        private static void RaiseShowScreenRequest(ScreenChangeMessage msg)
        {
            if (System.Mvvm.Current == null)
            {
                ShowScreenRequested?.Invoke(msg, new ScreenRequest(msg));
                return;
            }
            System.Mvvm.Current.InvokeOnUI(() => ShowScreenRequested?.Invoke(msg, new ScreenRequest(msg)));
        }
    }
}
