/*
 * Exposes the receiver's SBAS correction mode as a single pick-list setting. Refresh copies the
 * receiver's current mode into the list selection, and Save writes the selected mode back. Both
 * expect the first parameter to be the SbasParameter added in the constructor and the receiver to
 * be a HemisphereReceiver.
 */
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;
using System;
using System.Linq;

namespace GARRINIX.Devices.Hemisphere
{
    internal class SbasConfiguration : ReceiverConfiguration
    {
        public SbasConfiguration() : base(HemisphereConfigurations.SBAS)
        {
            DisplayName = Resources.SBASSatelliteAckronym;
            Description = Resources.SBASDescription;
            Parameters.Add(new SbasParameter(this));
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            var sbasMode = ((HemisphereReceiver)receiver).SbasCorrectionMode;
            SbasParameter parameter = (SbasParameter)Parameters.First();

            // Selects the first item whose value equals the receiver's mode. If no item matches,
            // the previous selection is kept.
            foreach (var item in parameter.AvailableItems)
            {
                if ((SBAS)item.Item == sbasMode)
                {
                    parameter.SelectedItem = item;
                    break;
                }
            }
        }

        public override void Save(IGnssReceiver receiver)
        {
            var hemisphere = (HemisphereReceiver)receiver;
            SbasParameter parameter = (SbasParameter)Parameters.First();
            // A selection must exist, because its Item is read here as an SBAS value.
            hemisphere.SbasCorrectionMode = (SBAS)parameter.SelectedItem.Item;
        }
    }

    internal class SbasParameter : EnumPickListConfigurationParameter<SBAS>
    {
        public SbasParameter(ReceiverConfiguration parent, SBAS selectedItem) : base(parent, selectedItem)
        {
        }

        public SbasParameter(ReceiverConfiguration parent) : base(parent)
        {
        }

        /// <summary>
        /// Each enum value maps to its description; SouthPAN uses a literal string instead of a
        /// resource. Any value not listed throws, so a new SBAS value needs a case here.
        /// </summary>
        protected override string GetDescription(SBAS value)
        {
            switch (value)
            {
                case SBAS.Auto:
                    return Resources.AutoSBASDescription;
                case SBAS.EGNOS:
                    return Resources.EgnosDescription;
                case SBAS.GAGAN:
                    return Resources.GaganDescription;
                case SBAS.MSAS:
                    return Resources.MsasDescription;
                case SBAS.SDCM:
                    return Resources.SdcmDescription;
                case SBAS.SouthPAN:
                    return "Southern Positioning Augmentation Network (Australia and New Zealand SBAS): PRN 122";
                case SBAS.WAAS:
                    return Resources.WAASDescription;
                case SBAS.None:
                    return Resources.SbasNoneDescription;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
        /// <summary>
        /// The display text is the enum name as written, so SouthPAN shows as SouthPAN.
        /// </summary>
        protected override string GetDisplayValue(SBAS type)
        {
            return type.ToString();
        }
    }
}
