/*
 * Offers a one-button settings page whose action calls the connected receiver's web-view message
 * handler. The handler is captured from the receiver passed to the constructor, and Refresh does
 * nothing, so the page never changes with receiver state.
 */
using GARRINIX.Devices.Configurations;

namespace GARRINIX.Devices.Hemisphere
{
    public class HemisphereFeatureUpgradeConfiguration : ReceiverConfiguration
    {
        private readonly ButtonConfigurationParameter _button;

        public HemisphereFeatureUpgradeConfiguration(HemisphereReceiver hemisphereReceiver)
            : base(14)
        {
            this.DisplayName = "Upgrade Geode";
            this.Description = "Click to view available features for the connected Geode";

            _button = new ButtonConfigurationParameter(this,
                                                       "View Available Features",
                                                       ButtonConfigurationParameter.New(hemisphereReceiver.OnOpenWebViewMessage, "View Available Features"));

            Parameters.Add(_button);
        }

        public override void Refresh(IGnssReceiver receiver)
        {
        }
    }
}
