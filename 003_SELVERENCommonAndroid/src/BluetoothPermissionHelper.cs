/*
 * Requests the runtime permissions Bluetooth needs through the MAUI permission API, and asks the
 * user to turn the adapter on when it is off. Which permissions are required depends on the
 * platform level: API level S and later need Bluetooth connect and scan, and older levels need
 * coarse and fine location.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Bluetooth;
using Android.OS;
using SELVEREN.Common.Logging;
using Microsoft.Maui.ApplicationModel;

using Activity = Android.App.Activity;
using Intent = Android.Content.Intent;
using System.Diagnostics;

namespace SELVEREN.Common.Android
{
    public static class BluetoothPermissionHelper
    {
        public const int RequestCodeBluetoothPermissions = 183;

        private class BluetoothPermission : Permissions.BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions
                => GetRequiredPermissions();

            private (string androidPermission, bool isRuntime)[] GetRequiredPermissions() =>
                Build.VERSION.SdkInt >= BuildVersionCodes.S
                    ? new (string, bool)[]
                    {
                        (Manifest.Permission.BluetoothConnect, true),
                        (Manifest.Permission.BluetoothScan, true)
                    }
                    : new []
                    {
                        (Manifest.Permission.AccessCoarseLocation, true),
                        (Manifest.Permission.AccessFineLocation, true)
                    };
        }

        public static async Task<bool> RequestBluetoothPermissionsAsync()
        {
            PermissionStatus status = PermissionStatus.Denied;
            // Checking first avoids showing a prompt when everything is already granted. Both the
            // check and the request run on the main thread.
            await MainThread.InvokeOnMainThreadAsync(async () => status = await Permissions.CheckStatusAsync<BluetoothPermission>());

            if (status != PermissionStatus.Granted)
            {
                await MainThread.InvokeOnMainThreadAsync(async () => status = await Permissions.RequestAsync<BluetoothPermission>());
            }
            
            return status == PermissionStatus.Granted;
        }

        /// <summary>
        /// Only starts the enable prompt and does not wait for the user's answer. When the adapter
        /// is off, it posts the request on the main thread and returns false, so the caller fails
        /// this attempt and must retry after the user turns Bluetooth on.
        /// </summary>
        public static bool RequestEnableBluetoothAsync(Activity activity, BluetoothAdapter adapter, ILogger logger)
        {
            if (!adapter.IsEnabled)
            {
                logger.Info("Prompting the user to turn bluetooth on...");
                var enableBluetooth = new Intent(BluetoothAdapter.ActionRequestEnable);
                MainThread.BeginInvokeOnMainThread(() => activity.StartActivityForResult(enableBluetooth, RequestCodeBluetoothPermissions));
                return false;
            }

            return adapter.IsEnabled;
        }
    }
}
