/*
 * Asks the user to confirm deleting one or more selected waypoints and, on OK, removes each one
 * from the map view model. With one waypoint, the title, message and toast name it; with more,
 * generic resource strings and a count are used. An empty list only shows a toast and opens no
 * dialog. After removal, the dialog is dismissed, the optional callback runs and a toast confirms
 * the deletion.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;

using Geode.Core.ViewModel;
using Geode.Droid.ViewModels;

using Mvvm.Core.Notification;

namespace Geode.Droid.Fragments.Dialogs.LocationSaveFragment;

public static class DeleteWaypointsDialog
{
    public static void ShowWaypointDeleteDialog(List<SelectableWaypointViewModel> waypoints, MapViewModel viewModel, Action? onFinishedCallback = null)
    {
        if (waypoints.Count == 0)
        {
            ToastNotification.Send("No waypoints selected", string.Empty);
            return;
        }

        var titleText = Application.Context.GetString(Resource.String.DeleteLocation);
        var messageText = "Delete \"" + waypoints[0].GeometryViewModel.Name + "\" from saved locations? ";
        var toastMessage = "Waypoint \"" + waypoints[0].GeometryViewModel.Name + "\" deleted.";

        // For example, three selections give the toast "Deleted 3 waypoints from saved locations."
        // instead of one that names the first waypoint.
        if (waypoints.Count > 1)
        {
            titleText = Application.Context.GetString(Resource.String.DeleteLocations);
            messageText = Application.Context.GetString(Resource.String.DeleteLocationsMessage);
            toastMessage = $"Deleted {waypoints.Count} waypoints from saved locations.";
        }

        AlertDialog.Builder builder = new AlertDialog.Builder(App.CurrentActivity);
        builder.SetTitle(titleText);
        builder.SetMessage(messageText);
        builder.SetPositiveButton(Resource.String.ok, (sender, args) =>
        {
            foreach (SelectableWaypointViewModel wp in waypoints)
            {
                viewModel.RemoveGeometry(wp.GeometryViewModel);
            }
            ((IDialogInterface)sender).Dismiss();
            // The callback runs only after RemoveGeometry has been called for every waypoint in
            // the list.
            onFinishedCallback?.Invoke();
            ToastNotification.SendNormal(toastMessage, string.Empty);
        });
        builder.SetNegativeButton(Resource.String.cancel, (sender, args) =>
        {
            ((IDialogInterface)sender).Dismiss();
        });

        builder.Create();
        builder.Show();
    }
}
