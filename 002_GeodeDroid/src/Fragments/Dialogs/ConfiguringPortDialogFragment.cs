/*
 * Shows a dialog that lets the user pick which port container a receiver configuration view model
 * should configure. A spinner filled from PortContainersAvailableToConfigure opens on the current
 * PortContainerToConfigure. Confirming writes the chosen container back to the view model, and
 * cancelling changes nothing. The view model arrives only through the second constructor, so a
 * fragment built through the parameterless one, as the framework does on restore, closes itself as
 * soon as its dialog is requested.
 */
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Geode.Core.ViewModel;
using Geode.Droid.Adapters;
using Geode.Droid.Utilities;

using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using View = Android.Views.View;

namespace Geode.Droid.Fragments.Dialogs;

public class ConfiguringPortDialogFragment : DialogFragment
{
    /// <summary>
    /// Tag string for adding this fragment to the fragment manager or finding it there.
    /// </summary>
    public const string FragmentTag = "configuring_port_dialog";

    private readonly ConfigureReceiverViewModel _viewModel;

    public ConfiguringPortDialogFragment()
    {
        // The null-forgiving assignment leaves the field null; OnCreateDialog checks for that
        // before touching it.
        _viewModel = null!;
    }

    public ConfiguringPortDialogFragment(ConfigureReceiverViewModel viewModel)
    {
        _viewModel = viewModel;
    }

    private Spinner CreateSpinner()
    {
        // 16 dp is converted to pixels for the current screen density and then used as the top,
        // left and right margins.
        int paddingPx = PixelConverter.DpToPx(16, Context);

        Spinner spinner = new Spinner(Context)
        {
            LayoutParameters = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            {
                TopMargin = paddingPx, LeftMargin = paddingPx, RightMargin = paddingPx
            }
        };

        // The view model's collection is copied into a list when the adapter is created, so later
        // changes to the collection do not reach this spinner.
        PortContainerSpinnerAdapter adapter = new(Context, _viewModel.PortContainersAvailableToConfigure.ToList());
        spinner.Adapter = adapter;
        // The spinner opens on the container the view model already targets, found by an equality
        // search over the adapter's items.
        int selectedPortPosition = adapter.IndexOf(_viewModel.PortContainerToConfigure);
        spinner.SetSelection(selectedPortPosition);

        return spinner;
    }

    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        // With no view model there is nothing to show, so the fragment dismisses itself, allowing
        // state loss, and returns the base dialog because the method must still return one.
        if (_viewModel == null)
        {
            DismissAllowingStateLoss();
            return base.OnCreateDialog(savedInstanceState);
        }

        Spinner portSpinner = CreateSpinner();

        FrameLayout frameLayout = new(Context)
        {
            LayoutParameters = new ViewGroup.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent)
        };
        frameLayout.AddView(portSpinner);

        AlertDialog.Builder builder = new AlertDialog.Builder(Context);
        builder.SetView(frameLayout);
        builder.SetTitle("Select Port to Configure");
        builder.SetMessage(
            "Modify data sent in this or another port. Currently connected port is noted as (active). Select another port to view or change settings.");
        builder.SetPositiveButton(Resource.String.confirm, (sender, args) =>
        {
            // The selection is read from the spinner at click time, so it reflects the last item
            // the user picked.
            PortContainerSpinnerAdapter adapter = (PortContainerSpinnerAdapter)portSpinner.Adapter!;
            PortContainer newSelectedContainer = adapter.GetItem(portSpinner.SelectedItemPosition)!;
            _viewModel.PortContainerToConfigure = newSelectedContainer;
            ((IDialogInterface)sender).Dismiss();
        });

        builder.SetNegativeButton(Resource.String.cancel, (sender, args) =>
        {
            ((IDialogInterface)sender).Dismiss();
        });

        return builder.Create();
    }
}
