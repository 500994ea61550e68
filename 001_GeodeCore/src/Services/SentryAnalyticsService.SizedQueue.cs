namespace Geode.Core.Services
{
    public abstract partial class SentryAnalyticsService
    {
        private sealed partial class SizedQueue<T>
        {
            /// <summary>
            /// A queue that keeps at most <paramref name="maxSize"/> items, dropping the oldest.
            /// </summary>
            public SizedQueue(int maxSize)
            {
                _maxSize = maxSize;
            }
        }
    }
}
