/*
 * Turns SubscriptionFeatures and DowngradeFeatures flag values into short display labels. Each
 * collection method walks every enum value, keeps those the input has set, maps each to a label
 * and drops entries that have no label; ToFriendlyString for subscriptions then joins that
 * collection with ", ".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARRINIX.Devices.Hemisphere
{
    public static class SubscriptionFeaturesExtensions
    {
        public static string ToFriendlyString(this SubscriptionFeatures subscriptionFeatures)
        {
            var names = ToFriendlyStringCollection(subscriptionFeatures);
            return string.Join(", ", names);
        }

        public static IEnumerable<string> ToFriendlyStringCollection(this SubscriptionFeatures subscriptionFeatures)
        {
            // The query is lazy, so it is evaluated again by Count() and again by whoever
            // enumerates the result; GetFriendlyName throws for any set value it has no case for.
            var names = Enum.GetValues(typeof(SubscriptionFeatures))
                .Cast<SubscriptionFeatures>()
                .Where(x => subscriptionFeatures.HasFlag(x))
                .Select(x => GetFriendlyName(x))
                .Where(x => x != null);

            // HasFlag is true for a zero value with any input, and Enum.GetValues returns values
            // in ascending order, so a zero-valued None comes first; Skip(1) drops the first entry
            // unless it is the only one, which keeps "None" for an empty input and removes it
            // otherwise.
            if (names.Count() != 1)
            {
                return names.Skip(1);
            }
            return names;
        }

        private static string GetFriendlyName(SubscriptionFeatures subscriptionFeature)
        {
            switch (subscriptionFeature)
            {
                case SubscriptionFeatures.None:
                    return "None";
                case SubscriptionFeatures.TwentyHertz:
                    return "20 Hz";
                case SubscriptionFeatures.EDif:
                    return "eDif";
                // Both RTK raw output flags and the three grouping values below map to null, so
                // they never appear in the collection.
                case SubscriptionFeatures.RtkRoverBaseRawOut:
                    return null;
                case SubscriptionFeatures.RtkBaseRawOut:
                    return null;
                case SubscriptionFeatures.RawOut:
                    return "RAW";
                case SubscriptionFeatures.MultiFrequency:
                    return "mFreq";
                case SubscriptionFeatures.MultiConstellation:
                    return "mGNSS";
                case SubscriptionFeatures.Heading:
                    return "Heading";
                case SubscriptionFeatures.AtlasLBandTracking:
                    return "Atlas L-Band tracking";
                case SubscriptionFeatures.AtlasH10:
                    return "Atlas H10";
                case SubscriptionFeatures.AtlasH30:
                    return "Atlas H30";
                case SubscriptionFeatures.AtlasBasic:
                    return "Atlas Basic";
                case SubscriptionFeatures.AtlasOffshore:
                    return "Atlas Offshore";
                case SubscriptionFeatures.FiftyHertz:
                    return "50 Hz";
                case SubscriptionFeatures.TenHertz:
                    return "10 Hz";
                case SubscriptionFeatures.SubscriptionOverride:
                case SubscriptionFeatures.ExpirableSubscriptions:
                case SubscriptionFeatures.ActivableSubscriptions:
                    return null;
                default:
                    // A SubscriptionFeatures member with no case here makes the collection methods
                    // throw whenever the input has that value set.
                    throw new ArgumentOutOfRangeException(nameof(subscriptionFeature), subscriptionFeature, null);
            }
        }

        public static IEnumerable<string> ToFriendlyStringCollection(this DowngradeFeatures downgradeFeatures)
        {
            // Same walk as for subscriptions; since the downgrade labels are never null, every set
            // value contributes one label before the Skip(1) step.
            var names = Enum.GetValues(typeof(DowngradeFeatures))
                .Cast<DowngradeFeatures>()
                .Where(x => downgradeFeatures.HasFlag(x))
                .Select(x => ToFriendlyString(x))
                .Where(x => x != null);

            if (names.Count() != 1)
            {
                return names.Skip(1);
            }
            return names;
        }

        /// <summary>
        /// Maps one downgrade value to its label; a combined value such as OneHertz with
        /// ChinaGeofence, or any unlisted member, throws ArgumentOutOfRangeException, so use the
        /// collection method for a set of flags.
        /// </summary>
        public static string ToFriendlyString(this DowngradeFeatures downgradeFeature)
        {
            switch (downgradeFeature)
            {
                case DowngradeFeatures.None:
                    return "None";
                case DowngradeFeatures.OneHertz:
                    return "1 Hz";
                case DowngradeFeatures.FiveHertz:
                    return "5 Hz";
                case DowngradeFeatures.ZeroHertz:
                    return "0 Hz";
                case DowngradeFeatures.ChinaGeofence:
                    return "China Geo Fence";
                case DowngradeFeatures.BeidouOnly:
                    return "Beidou Only";
                case DowngradeFeatures.LowPerformance:
                    return "Low Performance";
                default:
                    throw new ArgumentOutOfRangeException(nameof(downgradeFeature), downgradeFeature, null);
            }
        }
    }
}
