/*
 * Hands the bound GeodeService to clients in the same process; GeodeServiceConnection sets and
 * clears IsBound.
 */
using Android.Content;
using Android.OS;

namespace Geode.Droid.GeodeService
{
	public class GeodeServiceBinder : Binder
	{
		public GeodeServiceBinder(GeodeService geodeService)
		{
			Service = geodeService;
		}

		public bool IsBound { get; internal set; }

		public GeodeService Service { get; }
	}
}
