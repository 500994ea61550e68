namespace Mvvm.Core
{
    /// <summary>
    /// Immutable snapshot of a context switch; either value may be null if null was passed to
    /// ChangeViewContext.
    /// </summary>
    public class ViewContextChangedEventArgs
    {
        private readonly ViewContext _current;

        private readonly ViewContext _previous;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewContextChangedEventArgs"/> class.
        /// </summary>
        /// <param name="previous">The previous.</param>
        /// <param name="current">The current.</param>
        public ViewContextChangedEventArgs(ViewContext previous, ViewContext current)
        {
            _previous = previous;
            _current = current;
        }

        /// <summary>
        /// Gets the previous.
        /// </summary>
        /// <value>
        /// The previous.
        /// </value>
        public ViewContext Previous => _previous;

        /// <summary>
        /// Gets the current.
        /// </summary>
        /// <value>
        /// The current.
        /// </value>
        public ViewContext Current => _current;
    }
}
