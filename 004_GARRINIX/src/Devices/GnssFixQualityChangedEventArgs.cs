/*
 * Reports a new GNSS fix state, holding the fix quality and fix type as values set only at
 * construction.
 */
using System;
using GARRINIX.Positioning;

namespace GARRINIX.Devices
{
    public class GnssFixQualityChangedEventArgs : EventArgs
    {
        public GnssFixQualityChangedEventArgs(FixQuality fixQuality, FixType fixType)
        {
            FixQuality = fixQuality;
            FixType = fixType;
        }

        public FixQuality FixQuality { get; private set; }

        public FixType FixType { get; private set; }
    }
}
