using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Adapters.LocationInfo;
using Geode.Droid.Utilities.ItemTouchHandler;

namespace Geode.Droid.Fragments
{
    /// <summary>
    /// The location readings of a LocationInfoViewModel made with the view, in the order the settings keep. Touching
    /// a row's drag handle starts a drag; the adapter saves each move's new order.
    /// </summary>
    public class LocationInfoFragment : FragmentBase, IOnDragListener
    {
        private ItemTouchHelper _itemTouchHelper;
        private LocationInfoViewModel _viewModel;

        protected override string Title { get; } = "Location";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _viewModel = App.IoC.Get<LocationInfoViewModel>();

            var root = (RecyclerView) inflater.Inflate(Resource.Layout.fragment_location_info, container, false);
            var adapter = new LocationInfoViewAdapter(_viewModel, this);
            foreach (var item in _viewModel.GetSortedLocationItems())
            {
                adapter.AddItem(item);
            }

            // ItemTouchHelperHandler drags the items of a grid only.
            root.SetLayoutManager(new GridLayoutManager(Context, 2));
            root.SetAdapter(adapter);
            _itemTouchHelper = new ItemTouchHelper(new ItemTouchHelperHandler(adapter));
            _itemTouchHelper.AttachToRecyclerView(root);

            return root;
        }

        public override void OnDestroyView()
        {
            _viewModel.Cleanup();
            base.OnDestroyView();
        }

        public void OnStartDrag(RecyclerView.ViewHolder viewHolder)
        {
            _itemTouchHelper.StartDrag(viewHolder);
        }
    }
}
