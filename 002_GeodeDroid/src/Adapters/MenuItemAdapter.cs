/*
 * Fills each row of a menu list with an item's text and an icon, inflating list_item_menu only
 * when the list hands over no row to reuse. The item's icon value is mapped to a drawable resource
 * id through GeodeIconConverter before it is set on the image view.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using Geode.Core.ViewModel;
using Geode.Droid.Utilities;

using IMenuItem = Geode.Core.ViewModel.IMenuItem;

namespace Geode.Droid.Adapters;

public class MenuItemAdapter : ArrayAdapter<IMenuItem>
{
    public MenuItemAdapter(Context context, IList<IMenuItem> objects) : base(context, 0, objects)
    {}

    public override View GetView(int position, View convertView, ViewGroup parent)
    {
        if (convertView is null)
        {
            convertView = LayoutInflater.From(Context)!.Inflate(Resource.Layout.list_item_menu, parent, false);
        }

        IMenuItem menuItem = GetItem(position)!;
        convertView!.FindViewById<TextView>(Resource.Id.menu_item_title_text)!.Text = menuItem.Text;
        ImageView menuItemIcon = convertView.FindViewById<ImageView>(Resource.Id.menu_item_icon)!;
        int icon = GeodeIconConverter.ToResourceId(menuItem.Icon);
        menuItemIcon.SetImageResource(icon);

        return convertView;
    }
}
