/*
 * Copies the NMEA precision setting between a profile and the receiver's NmeaPrecision
 * configuration, which keeps it in its first numeric parameter. ApplyProfile writes and saves only
 * when the profile has a value. LoadIntoProfile refreshes from the receiver and always overwrites
 * the profile's value. IsCompatible accepts every profile.
 */
using System.Linq;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using Geode.Core.Model;

namespace Geode.Core.ViewModel.Profiles.Converters.ReceiverConfiguration
{
    public class NmeaPrecisionProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;

        public NmeaPrecisionProfileConverter(IGnssReceiverHost receiverHost)
        {
            _receiverHost = receiverHost;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // A null precision leaves the receiver's setting unchanged.
            if (profile.NmeaPrecision == null)
                return;

            var configuration = _receiverHost.Current.GetConfiguration(HemisphereConfigurations.NmeaPrecision);
            var nmeaPrecisionParameter = configuration.Parameters.OfType<NumericConfigurationParameter>().First();

            // This only sets the local parameter; the Save below sends it to the current receiver.
            nmeaPrecisionParameter.Value = profile.NmeaPrecision.Value;

            configuration.Save(_receiverHost.Current);
        }

        public bool IsCompatible(ConfigurationProfileModel profile, out string? incompatibleReason)
        {
            incompatibleReason = null;
            return true;
        }

        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            var configuration = _receiverHost.Current.GetConfiguration(HemisphereConfigurations.NmeaPrecision);
            // Refresh first, so the numeric parameter holds the receiver's value before it is
            // copied.
            configuration.Refresh(_receiverHost.Current);
            var nmeaPrecisionParameter = configuration.Parameters.OfType<NumericConfigurationParameter>().First();
            profile.NmeaPrecision = nmeaPrecisionParameter.Value;
        }
    }
}
