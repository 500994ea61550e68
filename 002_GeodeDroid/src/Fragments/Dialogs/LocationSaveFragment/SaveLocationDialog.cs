/*
 * Shows a dialog that saves the receiver's current position as a named waypoint. It opens only
 * when the map view model has an enabled receiver whose position the mark-waypoint command
 * accepts; otherwise a toast asks for a valid location. The dialog shows the position as formatted
 * by the GNSS settings. OK runs the mark command, renames the newest screen geometry if a
 * description was typed, and then runs the optional callback.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using Geode.Core.ViewModel;

using Mvvm.Core.Notification;

using CoreResources = Geode.Core.Properties.Resources;

namespace Geode.Droid.Fragments.Dialogs.LocationSaveFragment;

public static class SaveLocationDialog
{
    private static View CreateSaveView()
    {
        return App.CurrentActivity.LayoutInflater.Inflate(Resource.Layout.dialog_save_location, null, false);
    }

    public static void ShowSaveWaypointDialog(MapViewModel mapViewModel, Action? onSaveCallback = null)
    {
        if (mapViewModel.Receiver == null
         || !mapViewModel.Receiver.IsEnabled
         || !mapViewModel.MarkCustomWaypointCommand.CanExecute(mapViewModel.Receiver.Position))
        {
            ToastNotification.Send("No location found, please capture a valid location.", string.Empty);
            return;
        }
        View view = CreateSaveView();
        EditText pointDescriptionText = view.FindViewById<EditText>(Resource.Id.pointDescriptionText);
        TextView pointPositionText = view.FindViewById<TextView>(Resource.Id.pointPositionText);

        // The position is captured when the dialog opens, so the saved waypoint uses it even if
        // the receiver reports a new one before OK is pressed.
        var position = mapViewModel.Receiver.Position;
        var formattedPosition = mapViewModel.Settings.GnssSettings.GetFormattedPosition(position);
        // The two parts of the formatted position tuple fill the resource format string in order.
        var cardLatLong = string.Format(CoreResources.LatitudeLongitudeFormat, formattedPosition.Item1, formattedPosition.Item2);
        pointPositionText.Text = cardLatLong;

        AlertDialog.Builder builder = new AlertDialog.Builder(App.CurrentActivity);
        builder.SetView(view);
        builder.SetTitle(Application.Context.GetString(Resource.String.SaveLocation));
        builder.SetPositiveButton(Resource.String.ok, (sender, args) =>
        {
            ((IDialogInterface)sender).Dismiss();

            mapViewModel.MarkCustomWaypointCommand.Execute(position);

            // The item with the latest TimeStamp is taken to be the waypoint the command just
            // created.
            var waypoint = mapViewModel.ScreenGeometry
                                       .OrderByDescending(x => x.TimeStamp)
                                       .FirstOrDefault();

            // An empty description keeps whatever name the command gave the waypoint.
            if (!string.IsNullOrEmpty(pointDescriptionText.Text))
            {
                waypoint!.Name = pointDescriptionText.Text!;
                // The name-change handler is called by hand after Name is set, with a null sender.
                waypoint.OnScreenGeometryNameChanged(null, EventArgs.Empty);
            }

            onSaveCallback?.Invoke();
        });

        builder.SetNegativeButton(Resource.String.cancel, (sender, args) =>
        {
            ((IDialogInterface)sender).Dismiss();
        });

        builder.Create();
        builder.Show();
    }
}
