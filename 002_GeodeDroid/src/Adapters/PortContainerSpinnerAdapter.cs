/*
 * Binds port containers to a spinner, labelling each with its port's description and marking the
 * port that is currently connected. The same text is used for the closed spinner and for the
 * drop-down rows, both built from the stock single-TextView spinner layouts. IndexOf lets callers
 * turn a container back into a spinner position for preselection.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using Geode.Core.ViewModel;

using SELVEREN.Common.Core.Extensions;

namespace Geode.Droid.Adapters;

public sealed class PortContainerSpinnerAdapter : ArrayAdapter<PortContainer>
{
    /// <summary>
    /// Built once from a resource string: the resource text in parentheses followed by a space,
    /// which is then placed in front of the port description.
    /// </summary>
    private static readonly string ActivePortPrefix = "(" + SELVEREN.Common.Core.Properties.Resource.Active + ") ";

    public PortContainerSpinnerAdapter(Context context, IList<PortContainer> objects) : base(context, 0, objects)
    {}

    public override View GetDropDownView(int position, View convertView, ViewGroup parent)
    {
        if (convertView is null)
        {
            convertView = LayoutInflater.From(Context)!.Inflate(Android.Resource.Layout.SimpleSpinnerDropDownItem, parent, false);
        }

        ((TextView)convertView!).Text = GetPortText(position);

        return convertView;
    }

    private string GetPortText(int position)
    {
        PortContainer connectionContainer = GetItem(position)!;
        var text = connectionContainer.Port.GetDescription();
        // Only a container whose Port equals its Connected value gets the prefix; all others show
        // the bare description.
        if (connectionContainer.Port == connectionContainer.Connected)
        {
            text = ActivePortPrefix + text;
        }

        return text;
    }

    public override View GetView(int position, View convertView, ViewGroup parent)
    {
        if (convertView is null)
        {
            convertView = LayoutInflater.From(Context)!.Inflate(Android.Resource.Layout.SimpleSpinnerItem, parent, false);
        }

        ((TextView)convertView!).Text = GetPortText(position);

        return convertView;
    }

    /// <summary>
    /// Returns the first position whose item equals the argument by Equals, or -1 when none
    /// matches.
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
