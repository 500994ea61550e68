/*
 * Lets the user export waypoints to a file in a chosen format and then share it. LoadViewModel
 * must run before the dialog is created: it stores the ExportWaypointsMessage and its view model,
 * calls OnLoad, and subscribes to the export model's completion event. The spinner writes the
 * chosen format back to the view model. OK cleans the file name, starts the export and hides the
 * message. On completion the handler unsubscribes, then either shares the resulting file or shows
 * an error toast.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Geode.Core.Model;
using Geode.Core.ViewModel;
using Geode.Droid.Utilities;

using Mvvm.Core;
using Mvvm.Core.Notification;

namespace Geode.Droid.Fragments.Dialogs.LocationSaveFragment;

public class ExportWaypointDialogFragment : DialogFragmentBase
{
    private ExportWaypointsMessage? _message;
    private ExportWaypointsViewModel? _viewModel;

    private View CreateExportView()
    {
        return App.CurrentActivity.LayoutInflater.Inflate(Resource.Layout.dialog_export_waypoints, null, false);
    }

    public override void LoadViewModel(ScreenChangeMessage msg)
    {
        base.LoadViewModel(msg);
        _message = (ExportWaypointsMessage)msg;
        _viewModel = _message.ViewModel;
        _viewModel.OnLoad(_message);
        // The handler removes itself when it runs, so each LoadViewModel call listens for a single
        // completion.
        _message.ExportModel.OnExportWaypointsComplete += WhenExportWaypointsCompletes;
    }

    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        var view = CreateExportView();
        var fileName = view.FindViewById<EditText>(Resource.Id.geode_filename);
        var spinner = view.FindViewById<Spinner>(Resource.Id.saveFileType);
        var items = _viewModel!.ExportWaypointsOptions.ToArray();

        var adapter = new ArrayAdapter<ExportWaypointsFormat>(App.CurrentActivity, Resource.Layout.support_simple_spinner_dropdown_item, items);
        spinner.Adapter = adapter;
        // The format's integer value is used as the spinner position, which relies on the options
        // being listed in the same order as the enum values.
        spinner.SetSelection((int)_viewModel.ExportWaypointsFormat);

        spinner.ItemSelected += (s, e) =>
        {
            _viewModel.ExportWaypointsFormat = adapter.GetItem(e.Position);
        };

        AlertDialog.Builder builder = SetupDialogBuilder(view, fileName);
        return builder.Create();
    }

    private AlertDialog.Builder SetupDialogBuilder(View exportLocationView, EditText fileName)
    {
        AlertDialog.Builder builder = new AlertDialog.Builder(Context);
        builder.SetView(exportLocationView);
        builder.SetTitle(Application.Context.GetString(Resource.String.OverwriteExportfiles));
        builder.SetMessage(Application.Context.GetString(Resource.String.ExportingOverwrite));
        builder.SetPositiveButton(Resource.String.ok, (sender, args) =>
        {
            ((IDialogInterface)sender).Dismiss();
            // Each run of characters outside the class is replaced by one hyphen, so "my  file"
            // becomes "my-file"; an empty name falls back to "waypoints".
            var rgx = new Regex("[^A-z0-9_,.]+");
            _viewModel!.ExportFileName = string.IsNullOrEmpty(fileName.Text) ? "waypoints" : rgx.Replace(fileName.Text!, "-");
            // This only starts the export; the file is shared later from
            // WhenExportWaypointsCompletes, not from this handler.
            _viewModel.ExportModel.ExportGeometry();
            _message!.Hide();
        });
        builder.SetNegativeButton(Resource.String.cancel, (sender, args) =>
        {
            ((IDialogInterface)sender).Dismiss();
            _message!.Hide();
        });

        return builder;
    }

    private void WhenExportWaypointsCompletes(object sender, SuccessMessageEventArgs e)
    {
        var model = (ExportWaypointsModel)sender;
        if (model.OnExportWaypointsComplete is not null)
        {
            model.OnExportWaypointsComplete -= WhenExportWaypointsCompletes;
        }

        if (e.Success)
        {
            // The path is the export folder joined with the file name, plus a dot and the
            // extension, so a name N and an extension E give folder/N.E.
            var path = Path.Combine(_viewModel!.ExportModel.ExportFilePath, _viewModel.ExportModel.ExportFileName) +
                       "." + _viewModel.ExportModel.ExportFileExtension;
            IntentUtilities.ShareTextFile(Context, path);
        }
        else
        {
            ToastNotification.SendError("Export failed: " + e.Message, "Waypoints Export");
        }
    }
}
