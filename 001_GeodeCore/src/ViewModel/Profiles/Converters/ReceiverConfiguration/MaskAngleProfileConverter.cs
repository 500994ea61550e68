/*
 * Copies the mask angle between a profile and the receiver's Mask configuration, where the first
 * numeric parameter holds the value. ApplyProfile writes the profile value and saves.
 * LoadIntoProfile refreshes and reads the value back. IsCompatible accepts every profile.
 */
using System.Linq;
using GARRINIX.Devices;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere;
using Geode.Core.Model;

namespace Geode.Core.ViewModel.Profiles.Converters.ReceiverConfiguration
{
    public class MaskAngleProfileConverter : IProfileConverter
    {
        private readonly IGnssReceiverHost _receiverHost;

        public MaskAngleProfileConverter(IGnssReceiverHost receiverHost)
        {
            _receiverHost = receiverHost;
        }

        public void ApplyProfile(ConfigurationProfileModel profile)
        {
            // A null angle means the profile does not manage the mask, so the receiver keeps its
            // setting.
            if (profile.MaskAngle == null)
                return;

            var configuration = _receiverHost.Current.GetConfiguration(HemisphereConfigurations.Mask);
            // The first NumericConfigurationParameter is taken as the mask angle, and First throws
            // if the configuration has none.
            var maskAngleParameter = configuration.Parameters.OfType<NumericConfigurationParameter>().First();

            maskAngleParameter.Value = profile.MaskAngle.Value;

            configuration.Save(_receiverHost.Current);
        }

        public bool IsCompatible(ConfigurationProfileModel profile, out string? incompatibleReason)
        {
            incompatibleReason = null;
            return true;
        }

        public void LoadIntoProfile(ConfigurationProfileModel profile)
        {
            var configuration = _receiverHost.Current.GetConfiguration(HemisphereConfigurations.Mask);
            // Refresh runs before the parameter is read, so the value comes from the receiver.
            configuration.Refresh(_receiverHost.Current);
            var maskAngleParameter = configuration.Parameters.OfType<NumericConfigurationParameter>().First();
            profile.MaskAngle = maskAngleParameter.Value;
        }
    }
}
