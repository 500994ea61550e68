/*
 * Supplies rows for a pick-list configuration screen straight from a view model and holds no item
 * list of its own. The row count is read from AvailableItems on every call. Each row is a
 * PickListConfigurationItemView bound to the item view model at its position.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

using Geode.Core.ViewModel;
using Geode.Droid.Views.Configuration;

namespace Geode.Droid.Adapters;

public class PickListConfigurationAdapter : BaseAdapter
{
    private readonly Context _context;

    private readonly PickListConfigurationViewModel _viewModel;

    public PickListConfigurationAdapter(Context context, PickListConfigurationViewModel viewModel)
    {
        _context = context;
        _viewModel = viewModel;
    }

    public override int Count => _viewModel.AvailableItems.Count;

    public override Java.Lang.Object GetItem(int position)
    {
        //not used - this adapter is viewmodel-based, don't need item class
        return null!;
    }

    public override long GetItemId(int position)
    {
        //not used - this adapter is viewmodel-based, don't need item class
        return 0;
    }

    public override View GetView(int position, View convertView, ViewGroup parent)
    {
        PickListItemViewModel? viewModel = null;
        // The bounds check leaves the item view model null for a position past the end, so a row
        // is still returned instead of an index exception being thrown.
        if (position < _viewModel.AvailableItems.Count)
        {
            viewModel = _viewModel.AvailableItems[position];
        }

        // A recycled row of the right type is rebound to the new item, which avoids building a
        // view per position; any other view, or none, is replaced by a new one.
        if (convertView is PickListConfigurationItemView view)
        {
            view.ViewModel = viewModel;
        }
        else
        {
            view = new PickListConfigurationItemView(_context, viewModel);
        }

        return view;
    }
}
