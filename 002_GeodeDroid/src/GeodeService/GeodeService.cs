/*
 * Runs as an Android foreground service that owns the Bluetooth data provider for the connection.
 * Binding creates a new BluetoothDataProvider and returns a GeodeServiceBinder through which
 * clients reach it. Starting the service posts a lasting notification with a Stop action, whose
 * broadcast GeodeServiceReceiver picks up, and promotes the service to the foreground.
 * TryRequestPermissions asks for the notification permission, which is a runtime permission only
 * from Android 13.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using SELVEREN.Common.Android;
using SELVEREN.Common.Logging;
using Microsoft.Maui.ApplicationModel;

namespace Geode.Droid.GeodeService
{
	[Service(ForegroundServiceType = Android.Content.PM.ForegroundService.TypeConnectedDevice)]
	public class GeodeService : Android.App.Service
	{
		private readonly ILogger _logger;
		
		private IBinder _binder;

		/// <summary>
		/// GeodeServiceReceiver registers for this same action string, so the two have to match.
		/// </summary>
		public const string DisconnectAction = "geode_disconnect";

		public GeodeService()
		{
			_logger = App.IoC.Get<ILogger>();
		}
		
		public IBluetoothDataProvider DataProvider { get; private set; }

		private PendingIntent GetNotificationClickedIntent()
		{
			Intent notificationIntent = new Intent(ApplicationContext, typeof(MainActivity));

			// NewTask is needed to start an activity from a service context. SingleTop reuses
			// MainActivity if it is already on top instead of stacking another copy.
			notificationIntent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.NewTask);

			var requestCode = (int)GeodeNotificationType.Connect;

			// UpdateCurrent refreshes an existing pending intent with the same request code rather
			// than adding a second one. Immutable keeps whoever fires the intent from altering it.
			return PendingIntent.GetActivity(this, requestCode, notificationIntent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);
		}

		public override IBinder OnBind(Intent intent)
		{
			var bluetoothManager = ApplicationContext.GetSystemService(global::Android.Content.Context.BluetoothService) as BluetoothManager;

			// Each bind replaces DataProvider with a fresh provider tied to the current activity.
			DataProvider = new BluetoothDataProvider(bluetoothManager.Adapter, App.CurrentActivity, _logger);

			_binder = new GeodeServiceBinder(this);

			return _binder;
		}

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
#nullable enable
			NotificationChannelCompat.Builder? notificationBuilder =
				new ("com.sytador.geode", (int)NotificationImportance.Default);
			
			notificationBuilder.SetName("Geode Notifications");

			var notificationChannel = notificationBuilder.Build();

			NotificationManagerCompat.From(this)?.CreateNotificationChannel(notificationChannel);

			Intent disconnectIntent = new Intent(DisconnectAction);
			// Limiting the broadcast to this package lets the not-exported receiver get it.
			disconnectIntent.SetPackage(PackageName);

			// CancelCurrent drops any earlier pending intent for this action, so only the one from
			// the latest start works.
			PendingIntent disconnectPendingIntent = PendingIntent.GetBroadcast(this, 0, disconnectIntent, PendingIntentFlags.CancelCurrent | PendingIntentFlags.Immutable);
			
			NotificationCompat.Builder? notificationContentBuilder = new NotificationCompat.Builder(this, notificationChannel.Id);
			var notification = notificationContentBuilder.SetBadgeIconType(NotificationCompat.BadgeIconSmall)
				.SetSilent(true)
				.SetAutoCancel(false)
				.SetTicker("Geode Connect")
				.SetContentTitle("Geode Connect is Running")
				.SetContentText("You are connected/connecting to a Geode.")
				.SetSmallIcon(Resource.Drawable.geodeicon)
				.SetContentIntent(GetNotificationClickedIntent())
				.SetColor((int)Resources.GetColor(Resource.Color.action_bar_background, Application.Context.Theme))
				.Build();

			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
			{
				// Category and actions are set on the built platform Notification after the
				// builder has run.
				notification.Category = global::Android.App.Notification.CategoryService;
			}

			notification.Actions = new List<Notification.Action>
			{
				new Notification.Action(Resource.Drawable.geodenotificationstop, "Stop", disconnectPendingIntent)
			};

			if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
			{
				// From Android 10 the foreground type is passed explicitly, matching the
				// ConnectedDevice type in the Service attribute; older versions use the
				// two-argument call.
				StartForeground(64, notification, global::Android.Content.PM.ForegroundService.TypeConnectedDevice);
			}
			else
			{
				StartForeground(64, notification);
			}

			// Sticky asks Android to recreate the service after it is killed, calling
			// OnStartCommand again with a null intent.
			return StartCommandResult.Sticky;
		}

		public static async Task TryRequestPermissions()
		{
			// The request is made only when the current status is not Granted, so an already
			// granted permission shows no prompt.
			var status = await Permissions.CheckStatusAsync<PostNotificationsPermission>();

			if (status != PermissionStatus.Granted)
			{
				status = await Permissions.RequestAsync<PostNotificationsPermission>();
			}
		}

		private class PostNotificationsPermission : Permissions.BasePlatformPermission
		{
			public override (string androidPermission, bool isRuntime)[] RequiredPermissions
			{
				get
				{
					return GetRequiredPermissions();
				}
			}

			private (string androidPermission, bool isRuntime)[] GetRequiredPermissions()
			{
				// Before Android 13 the list is empty, so there is nothing to request.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
				{
					return new (string androidPermission, bool isRuntime)[]
					{
						(Android.Manifest.Permission.PostNotifications, true)
					};
				}
				return Array.Empty<(string androidPermission, bool isRuntime)>();
			}
		}
	}
}
