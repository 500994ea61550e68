/*
 * Sends analytics events and crash reports through App Center. Initialize starts the SDK with both
 * the Analytics and Crashes modules, then tags the session with the id from the injected user id
 * provider. TrackEvent passes events straight through and relies on Initialize having run first.
 */
using System.Collections.Generic;
using Geode.Core.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Geode.Droid.Services
{
    public class DroidAppCenterAnalytics : IAnalytics
    {
        const string AppSecret = "<app-center-app-secret>";

        readonly IUserIdProvider _userIdProvider;

        public DroidAppCenterAnalytics(IUserIdProvider userIdProvider)
        {
            _userIdProvider = userIdProvider;
        }

        public void Initialize()
        {
            AppCenter.Start(AppSecret, typeof(Analytics), typeof(Crashes));

            SetUserId(_userIdProvider.GetUserId());
        }

        void SetUserId(string userId)
        {
            AppCenter.SetUserId(userId);
        }

        public void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Analytics.TrackEvent(name, properties);
        }
    }
}
