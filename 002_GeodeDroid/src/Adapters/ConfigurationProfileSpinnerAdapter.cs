/*
 * Binds a list of configuration profile models to a spinner, showing each profile's name both in
 * the closed spinner and in its drop-down. When the name is null, the closed view falls back to a
 * "not selected" resource string, while the drop-down row is hidden. Rows come from the stock
 * Android spinner layouts, which are single TextViews, so a recycled view is cast straight to
 * TextView.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using Geode.Core.Model;
using Geode.Core.ViewModel;

using CoreResources = Geode.Core.Properties.Resources;

namespace Geode.Droid.Adapters;

public class ConfigurationProfileSpinnerAdapter : ArrayAdapter<ConfigurationProfileModel>
{
    /// <summary>
    /// Resource id 0 is passed because both view methods inflate their own layouts and never use
    /// the base class's inflation.
    /// </summary>
    public ConfigurationProfileSpinnerAdapter(Context context, IList<ConfigurationProfileModel> objects) : base(context, 0, objects)
    {}

    public override View GetDropDownView(int position, View convertView, ViewGroup parent)
    {
        if (convertView is null)
        {
            convertView = LayoutInflater.From(Context)!.Inflate(Android.Resource.Layout.SimpleSpinnerDropDownItem, parent, false);
        }

        var text = GetDropdownViewText(position);
        ((TextView)convertView!).Text = text;
        // A nameless entry is collapsed out of the open list, but if it is the selected item the
        // closed spinner still shows the fallback text from GetViewText.
        convertView.Visibility = text is null ? ViewStates.Gone : ViewStates.Visible;

        return convertView;
    }

    private string GetDropdownViewText(int position)
    {
        var configuration = GetItem(position);
        return configuration.ProfileName;
    }

    public override View GetView(int position, View convertView, ViewGroup parent)
    {
        if (convertView is null)
        {
            convertView = LayoutInflater.From(Context)!.Inflate(Android.Resource.Layout.SimpleSpinnerItem, parent, false);
        }

        ((TextView)convertView!).Text = GetViewText(position);

        return convertView;
    }

    private string GetViewText(int position)
    {
        ConfigurationProfileModel configuration = GetItem(position)!;
        return configuration.ProfileName ?? CoreResources.ProfileNotSelected;
    }

    /// <summary>
    /// Walks the positions from 0 and returns the first index whose item equals the argument by
    /// Equals, or -1 when none does.
    /// </summary>
    public int IndexOf(PortContainer item)
    {
        for (var i = 0; i < Count; i++)
        {
            if (GetItem(i)!.Equals(item))
            {
                return i;
            }
        }

        return -1;
    }
}
