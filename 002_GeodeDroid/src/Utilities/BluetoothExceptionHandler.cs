/*
 * Replaces the messages of Bluetooth permission and Bluetooth disabled exceptions with localized
 * user text. Any other exception keeps its message.
 */
using System;
using SELVEREN.Common.Android;

namespace Geode.Droid.Utilities
{
    public static class BluetoothExceptionHandler
    {
        public static void SetHumanReadableMessage(Exception ex)
        {
            switch (ex)
            {
                // Only one level is unwrapped. An AggregateException nested inside another one
                // reaches SetSingleExceptionMessage, matches neither case and keeps its message.
                case AggregateException aggregateException:
                {
                    foreach (var innerException in aggregateException.InnerExceptions)
                    {
                        SetSingleExceptionMessage(innerException);
                    }
                    break;
                }
                default:
                    SetSingleExceptionMessage(ex);
                    break;
            }
        }

        internal static void SetSingleExceptionMessage(Exception e)
        {
            // Matches on the concrete exception type; unmatched types fall out of the switch with
            // no change.
            switch (e)
            {
                case BluetoothPermissionException permissionException:
                    permissionException.SetMessage(Core.Properties.Resources.BluetoothPermissionDeniedMessage);
                    break;
                case BluetoothDisabledException bluetoothDisabledException:
                    bluetoothDisabledException.SetMessage(Core.Properties.Resources.EnsureBluetoothIsTurnedOn);
                    break;
            }
        }
    }
}
