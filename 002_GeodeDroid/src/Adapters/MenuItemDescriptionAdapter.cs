/*
 * Fills each row of a menu list with a MenuItem's title and description. A recycled row is reused
 * when the list supplies one; otherwise list_item_menu_with_description is inflated. Unlike the
 * icon menu adapter, it sets no image.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using Geode.Core.ViewModel;
using Geode.Droid.Utilities;

namespace Geode.Droid.Adapters;

public class MenuItemDescriptionAdapter : ArrayAdapter<MenuItem>
{
    public MenuItemDescriptionAdapter(Context context, IList<MenuItem> objects) : base(context, 0, objects)
    {}

    public override View GetView(int position, View convertView, ViewGroup parent)
    {
        if (convertView is null)
        {
            convertView = LayoutInflater.From(Context)!.Inflate(Resource.Layout.list_item_menu_with_description, parent, false);
        }

        MenuItem menuItem = GetItem(position)!;
        convertView!.FindViewById<TextView>(Resource.Id.menu_item_title_text)!.Text = menuItem.Text;
        convertView!.FindViewById<TextView>(Resource.Id.menu_item_description_text)!.Text = menuItem.Description;

        return convertView;
    }
}
