/*
 * Subscription feature bits combinable with bitwise operators; the last three members are preset
 * combinations of these bits.
 */
using System;

namespace GARRINIX.Devices.Hemisphere
{
    [Flags]
    public enum SubscriptionFeatures 
    {
        None = 0x0,
        TwentyHertz = 0x1,
        EDif = 0x2,
        RtkRoverBaseRawOut = 0x4,
        RtkBaseRawOut = 0x8,
        RawOut = 0x10,
        MultiFrequency = 0x20,
        MultiConstellation = 0x40,
        Heading = 0x100,
        /// <summary>
        /// Internal marker of the receiver's subscription code; never shown as a feature.
        /// </summary>
        SubscriptionOverride = 0x200,
        AtlasLBandTracking = 0x400,
        AtlasH10 = 0x800,
        AtlasH30 = 0x1000,
        AtlasBasic = 0x2000,
        AtlasOffshore = 0x4000,
        FiftyHertz = 0x8000,
        TenHertz = 0x10000,
        /// <summary>
        /// Fixed combinations for testing groups in one mask; for example, AllAtlas is 0x2000,
        /// 0x800 and 0x1000 combined, which is 0x3800.
        /// </summary>
        ActivableSubscriptions = TwentyHertz | MultiFrequency | MultiConstellation | AtlasH10 | AtlasH30 | AtlasBasic,
        ExpirableSubscriptions = AtlasH10 | AtlasH30,
        AllAtlas = AtlasBasic | AtlasH10 | AtlasH30

    }
}
