/*
 * Shows one SkyplotPointGraphView per satellite that is currently tracking. ItemCount counts only
 * tracking satellites. Binding filters the cache the same way, sorts by constellation and then
 * AdjustedPrn, and takes the entry at the given position. For example, a cache of five satellites
 * with three tracking gives three rows. Row 0 is the tracking satellite with the lowest
 * constellation, and the lowest AdjustedPrn within it. The filter and sort run again on every
 * bind.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Geode.Core.ViewModel;
using Geode.Droid.Resources.Views;
using Geode.Droid.Views.Skyplot;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace Geode.Droid.Adapters
{
    public class SkyplotPointGraphAdapter : RecyclerView.Adapter
    {
        public SkyplotPointGraphAdapter()
        {
           SatelliteDataCache = new List<SatelliteData>( 0 );
        }

        /// <summary>
        /// The given list itself becomes the cache, so later changes to it show up after the next
        /// notify.
        /// </summary>
        public SkyplotPointGraphAdapter(IList<SatelliteData> initialSatelliteData)
        {
            SatelliteDataCache = initialSatelliteData;
        }

        public override int ItemCount => SatelliteDataCache.Where( satellite => satellite.IsTracking ).Count( );


        /// <summary>
        /// Assigning a new cache raises no change notification on its own.
        /// </summary>
        public IList<SatelliteData> SatelliteDataCache { get; set; }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is ViewHolder graphViewHolder)
            {
                graphViewHolder.SetUpView( SatelliteDataCache
                                .Where( satellite => satellite.IsTracking )
                                .OrderBy( satellite => satellite.SatelliteConstellation )
                                .ThenBy( satellite => satellite.AdjustedPrn )
                                .ElementAt( position ) );
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ViewHolder( new SkyplotPointGraphView( parent.Context ) );
        }

        /// <summary>
        /// Holds a SkyplotPointGraphView as its item view and passes the bound satellite to its
        /// Update method.
        /// </summary>
        class ViewHolder : RecyclerView.ViewHolder
        {
            public ViewHolder(View itemView) : base( itemView )
            {
            }

            public void SetUpView(SatelliteData satellite)
            {
                if (ItemView is SkyplotPointGraphView pointGraphView)
                {
                    pointGraphView.Update(satellite);                    
                }
            }
        }
    }
}
