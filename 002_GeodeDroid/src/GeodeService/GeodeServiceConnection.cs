/*
 * Receives Android's bind callbacks for GeodeService and keeps the latest GeodeServiceBinder along
 * with its bound flag. It raises ServiceConnectionStatusChanged on both connect and disconnect so
 * that waiters can react.
 */
using System;
using Android.Content;
using Android.OS;

namespace Geode.Droid.GeodeService
{
	public class GeodeServiceConnection : Java.Lang.Object, IServiceConnection
	{
		public event EventHandler<ServiceConnectionEventArgs> ServiceConnectionStatusChanged;

		public GeodeServiceConnection(GeodeServiceBinder binder)
		{
			if (binder != null)
			{
				Binder = binder;
			}
		}
		
		public GeodeServiceBinder Binder { get; private set; }

		public void OnServiceConnected(ComponentName name, IBinder service)
		{
			// A binder of any other type is ignored and raises no event.
			if (service is GeodeServiceBinder geodeBinder)
			{
				Binder = geodeBinder;
				Binder.IsBound = true;
				ServiceConnectionStatusChanged?.Invoke(this, new ServiceConnectionEventArgs(service));
			}
		}

		public void OnServiceDisconnected(ComponentName name)
		{
			Binder.IsBound = false;
			// The event carries the old binder, now marked unbound.
			ServiceConnectionStatusChanged?.Invoke(this, new ServiceConnectionEventArgs(Binder));
		}
	}
	
	public class ServiceConnectionEventArgs : EventArgs
	{
		public ServiceConnectionEventArgs(IBinder binder)
		{
			Binder = binder;
		}

		public IBinder Binder { get; }
	}
}
