using GalaSoft.MvvmLight.Messaging;

namespace Mvvm.Core
{
    /// <summary>
    /// Back navigation request.
    /// </summary>
    /// <remarks>
    /// Primary use for the back button overriding in the <see cref="ViewModelApplication"/>.
    /// </remarks>
    public class BackNavigationArgs
    {
        /// <summary>
        /// Creates the invalidated back navigation message singleton.
        /// </summary>
        public static BackNavigationArgs Invalidate { get; } = new BackNavigationArgs();

        /// <summary>
        /// Indicates whether the back navigation message was handled by a view down the chain.
        /// </summary>
        /// <remarks>
        /// Handling implies that a backwards navigation has been implied.
        /// </remarks>
        public bool Handled { get; set; }

        /// <summary>
        /// Sends a back navigation message.
        /// </summary>
        public static void RequestNavigateBack()
        {
            // Only messages sent through here have IsBackNavigationRequested set; the Invalidate
            // singleton keeps it false.
            Messenger.Default.Send(new BackNavigationArgs {IsBackNavigationRequested = true});
        }

        /// <summary>
        /// Nagivation backwards has been requested.
        /// </summary>
        public bool IsBackNavigationRequested { get; private set; }
    }
}
