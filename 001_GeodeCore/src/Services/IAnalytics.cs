using System.Collections.Generic;

namespace Geode.Core.Services
{
    /// <summary>
    /// Usage analytics: started once when the app starts, then told of each event the app tracks.
    /// </summary>
    public interface IAnalytics
    {
        void Initialize();

        void TrackEvent(string name, IDictionary<string, string> properties = null);
    }
}
