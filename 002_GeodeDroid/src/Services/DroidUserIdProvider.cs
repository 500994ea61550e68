/*
 * Returns a per-installation user id. A new GUID is stored in preferences on the first request,
 * and the same string is read back on every later call.
 */
using System;
using Geode.Core.Services;
using Microsoft.Maui.Storage;

namespace Geode.Droid.Services
{
    public class DroidUserIdProvider : IUserIdProvider
    {
        const string UserIdPreferencesKey = "UserId";

        void EnsureUserIdIsGenerated()
        {
            if (!Preferences.ContainsKey(UserIdPreferencesKey))
            {
                Preferences.Set(UserIdPreferencesKey, Guid.NewGuid().ToString());
            }
        }

        public string GetUserId()
        {
            EnsureUserIdIsGenerated();

            return Preferences.Get(UserIdPreferencesKey, string.Empty);
        }
    }
}
