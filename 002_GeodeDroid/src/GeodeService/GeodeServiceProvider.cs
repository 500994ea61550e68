/*
 * Starts and binds GeodeService on demand and hands out the Bluetooth data provider it creates.
 * GetDataProvider asks for notification and Bluetooth permissions on the main thread, then starts
 * and binds the service. It blocks on an AutoResetEvent until the connection reports in or the
 * timeout passes. StopService disconnects the provider, stops the service and unbinds. Creating
 * any instance replaces the shared static connection that every instance uses.
 */
using System;
using System.Threading;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using SELVEREN.Common.Android;
using SELVEREN.Common.Logging;

using Microsoft.Maui.ApplicationModel;

namespace Geode.Droid.GeodeService
{
	public class GeodeServiceProvider : IGeodeServiceProvider
	{
		// Multiple instances of the service thus we need a static connection.
		private static GeodeServiceConnection _serviceConnection;
		private readonly AutoResetEvent _serviceConnected = new AutoResetEvent(false);
		public GeodeServiceProvider()
		{ 
            _serviceConnection = new GeodeServiceConnection(null);
		}

		/// <summary>
		/// Follows the current binder each time it is read, so it reflects whatever the latest bind
		/// produced.
		/// </summary>
		private IBluetoothDataProvider _dataProvider => _serviceConnection.Binder?.Service?.DataProvider;
		private static GeodeService Service => _serviceConnection?.Binder?.Service;

		public IBluetoothDataProvider GetDataProvider(TimeSpan timeout)
		{
			StartService(timeout);

			return _dataProvider;
		}

		private void StartService(TimeSpan timeout)
		{
			var hasBluetoothPermission = false;
			// The permission prompts must run on the main thread; Wait() blocks the calling thread
			// until both have finished.
			MainThread.InvokeOnMainThreadAsync(async () => 
			{
				await GeodeService.TryRequestPermissions();
				hasBluetoothPermission = await BluetoothPermissionHelper.RequestBluetoothPermissionsAsync();
			}).Wait();

			if (!hasBluetoothPermission)
			{
				throw new BluetoothPermissionException();
			}

			// Subscribing before StartService and BindService means a connection reported straight
			// away still signals the event.
			_serviceConnection.ServiceConnectionStatusChanged += ServiceConnected;

			var serviceToStart = new Intent(Android.App.Application.Context, typeof(GeodeService));
			Android.App.Application.Context.StartService(serviceToStart);
			var serviceToBind = new Intent(Android.App.Application.Context, typeof(GeodeService));
			Android.App.Application.Context.BindService(serviceToBind, _serviceConnection, Bind.AutoCreate);

			_serviceConnected.WaitOne(timeout);

			// Removed after each wait so repeated calls do not pile handlers onto the static
			// connection.
			_serviceConnection.ServiceConnectionStatusChanged -= ServiceConnected;

			void ServiceConnected(object sender, EventArgs args)
			{
				_serviceConnected.Set();
			}
		}

		public void StopService()
		{
			var dataProvider = _dataProvider;
			if (dataProvider?.State == BluetoothState.Connected)
			{
				_dataProvider.Disconnect();
			}

			if (Service != null)
			{
				Service.StopSelf();
				// StopForeground(true) also removes the service's notification.
				Service.StopForeground(true);
			}

			if (_serviceConnection != null && _serviceConnection.Binder.IsBound)
			{
				Android.App.Application.Context.UnbindService(_serviceConnection);
				_serviceConnection.OnServiceDisconnected(null);
			}
		}
	}
}
