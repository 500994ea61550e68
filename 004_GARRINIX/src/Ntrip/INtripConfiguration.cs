using System;

namespace GARRINIX.Ntrip
{
    /// <summary>
    /// An NTRIP setting whose preview button asks the app to save first.
    /// </summary>
    public interface INtripConfiguration
    {
        /// <summary>
        /// Raised when the preview button is clicked.
        /// </summary>
        event EventHandler<HandledAsyncEventArgs> PreviewButtonClick;
    }
}
