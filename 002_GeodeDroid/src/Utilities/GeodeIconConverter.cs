/*
 * Maps a GeodeIcon value to the Android drawable resource id that displays it. Ten icons have a
 * drawable, and any other value throws, so a new enum member needs a case here before it can be
 * shown.
 */
using System;

using Geode.Core.ViewModel;
using Geode.Droid;

namespace Geode.Droid.Utilities
{
    public static class GeodeIconConverter
    {
        public static int ToResourceId(this GeodeIcon icon)
        {
            switch (icon)
            {
                case GeodeIcon.Gnss:
                    return Resource.Drawable.gnss;
                case GeodeIcon.Receiver:
                    return Resource.Drawable.receiver;
                case GeodeIcon.CpsBaseStationOn:
                    return Resource.Drawable.cps_base_station_on;
                case GeodeIcon.NetworkRtk:
                    return Resource.Drawable.network_rtk;
                case GeodeIcon.RoverStationMovingBaseStationSendingCorrections:
                    return Resource.Drawable.rover_station_moving_base_station_sending_corrections;
                case GeodeIcon.MagnaOff:
                    return Resource.Drawable.magna_off;
                case GeodeIcon.MagnaOn:
                    return Resource.Drawable.magna_on;
                case GeodeIcon.CpsSingle:
                    return Resource.Drawable.cps_single;
                case GeodeIcon.Settings:
                    return Resource.Drawable.settings;
                case GeodeIcon.Task:
                    return Resource.Drawable.task;
                default:
                    // Values without a case, such as GeodeIcon.Bolt, reach this throw, and the
                    // offending value is carried in the exception.
                    throw new ArgumentOutOfRangeException(nameof(icon), icon, null);
            }
        }
    }
}
