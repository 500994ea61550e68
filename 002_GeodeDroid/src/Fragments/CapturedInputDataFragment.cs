/*
 * Shows captured data as a list. LoadViewModel stores the screen's CapturedInputDataViewModel, and
 * OnCreateView hands it to a SavedFilesAdapter on a vertically laid out RecyclerView, so
 * LoadViewModel has to run first.
 */
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Adapters.SavedFiles;
using Mvvm.Core;

using View = Android.Views.View;

namespace Geode.Droid.Fragments
{
    public class CapturedInputDataFragment : FragmentBase
    {
        private CapturedInputDataViewModel _viewModel;

        protected override string Title { get; } = "Captured Data";

        public override void LoadViewModel(ScreenChangeMessage msg)
        {
            base.LoadViewModel(msg);

            _viewModel = (CapturedInputDataViewModel) msg.GetViewModel();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout's root view must itself be the RecyclerView, or the cast throws
            // InvalidCastException.
            var root = (RecyclerView) inflater.Inflate(Resource.Layout.fragment_captured_input_data, container, false);
            
            root.SetAdapter(new SavedFilesAdapter(Context, _viewModel));
            root.SetLayoutManager(new LinearLayoutManager(root.Context));

            return root;
        }
    }
}
