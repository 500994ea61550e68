/*
 * Listens for the notification's Stop broadcast and closes the device connection through the
 * device manager. The constructor registers the instance with the application context as a
 * not-exported receiver for DisconnectAction, and disposing it unregisters it.
 */
using Android.Content;
using Geode.Core.Model;
using SELVEREN.Common.Logging;

namespace Geode.Droid.GeodeService
{
	public class GeodeServiceReceiver : BroadcastReceiver
	{
		private readonly IDeviceManager _deviceManager;
		private readonly ILogger _logger;

		public GeodeServiceReceiver(IDeviceManager deviceManager, ILogger logger)
		{
			_deviceManager = deviceManager;

			IntentFilter intentFilter = new IntentFilter();
			intentFilter.AddAction(GeodeService.DisconnectAction);
			AndroidX.Core.Content.ContextCompat.RegisterReceiver(Android.App.Application.Context, this, intentFilter, AndroidX.Core.Content.ContextCompat.ReceiverNotExported);
			
			_logger = logger;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				Android.App.Application.Context.UnregisterReceiver(this);
			}
		}

		public override void OnReceive(Context context, Intent intent)
		{
			switch (intent.Action)
			{
				case GeodeService.DisconnectAction:
					// Actions other than DisconnectAction are ignored.
					_deviceManager.CloseConnection();
					break;
			}
		}
	}
}
