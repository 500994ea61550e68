/*
 * Shows the GNSS constellation on/off switches as checkbox parameters and keeps them in step with
 * a UbloxReceiver. The constructor adds one checkbox for each GnssConstellations value except
 * Galileo, BeiDou, IMES and QZSS, and uses the enum value as the checkbox ID. Refresh polls the
 * receiver's GNSS configuration and copies each returned block's enable flag onto the matching
 * checkbox. Save polls again, compares, and sends a GNSS system configuration command that holds
 * only the constellations whose checkbox differs from the receiver. The helpers at the bottom
 * supply the reserved channel count, maximum channel count and signal mask written into those
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Commands;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Ublox
{
    public class ConstellationConfiguration : ReceiverConfiguration
    {
        /// <summary>
        /// Checkboxes are added in the order Enum.GetValues returns them, so Parameters lists them
        /// in that order.
        /// </summary>
        public ConstellationConfiguration() : base((byte)ConfigurationType.Gnss)
        {
            DisplayName = Resources.GnssConstellations;
            Description = Resources.GnssConstellationsDescription;

            foreach (GnssConstellations value in Enum.GetValues(typeof(GnssConstellations)).Cast<GnssConstellations>())
            {
                // Every value not excluded here gets a checkbox, so a new enum member also needs a
                // case in ConvertToDisplay and GetDescription; both throw
                // ArgumentOutOfRangeException for unknown values, which would make this
                // constructor fail.
                if (value != GnssConstellations.Galileo && value != GnssConstellations.BeiDou && value != GnssConstellations.Imes && value != GnssConstellations.Qzss)
                {
                    // The enum value becomes the checkbox ID, which Refresh and Save match against
                    // GnssId in the receiver's blocks; the checkbox is created with false and the
                    // ON and OFF strings.
                    CheckboxConfigurationParameter<GnssConstellations> checkbox = new CheckboxConfigurationParameter<GnssConstellations>(
                        this,
                        value, ConvertToDisplay(value),
                        false, "ON", "OFF")
                        {
                            Description = GetDescription(value)
                        };
                    Parameters.Add(checkbox);
                }
            }
        }

        #region private methods

        /// <summary>
        /// Returns resource text for GPS, SBAS and GLONASS and inline text for the four
        /// constellations the constructor skips; any other value throws.
        /// </summary>
        private string GetDescription(GnssConstellations value)
        {
            switch (value)
            {
                case GnssConstellations.Gps:
                    return Resources.GpsDescription;
                case GnssConstellations.Sbas:
                    return Resources.SBASUbloxDescription;
                case GnssConstellations.Galileo:
                    return "Galileo is the global navigation satellite system (GNSS) that is currently being created by the European Union (EU) through the European Space Agency (ESA)";
                case GnssConstellations.BeiDou:
                    return "BeiDou is a GNSS operated by China.";
                case GnssConstellations.Imes:
                    return "The Indoor MEssaging System (IMES) is an extension to the QZSS specification.";
                case GnssConstellations.Qzss:
                    return "The Quasi Zenith Satellite System (QZSS) is a regional satellite augmentation system operated by Japan Aerospace Exploration Agency(JAXA).It is intended as an enhancement to GPS, to increase availability and positional accuracy.";
                case GnssConstellations.Glonass:
                    return Resources.GLONASSDescription;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        /// <summary>
        ///     Convert the enum to a  representation that can be displayed.
        /// </summary>
        private string ConvertToDisplay(GnssConstellations value)
        {
            // Uses the same case split as GetDescription: resource names for GPS, SBAS and
            // GLONASS, literal labels for the rest, and an exception for values with no case.
            switch (value)
            {
                case GnssConstellations.Gps:
                    return Resources.GPS;
                case GnssConstellations.Sbas:
                    return Resources.SBAS;
                case GnssConstellations.Galileo:
                    return "Galileo";
                case GnssConstellations.BeiDou:
                    return "BeiDou";
                case GnssConstellations.Imes:
                    return "IMES";
                case GnssConstellations.Qzss:
                    return "QZSS";
                case GnssConstellations.Glonass:
                    return Resources.GLONASS;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        #endregion // private methods

        /// <summary>
        /// Every checkbox is cleared first, so a constellation with no block in the poll response
        /// shows as off rather than keeping its earlier state.
        /// </summary>
        public override void Refresh(IGnssReceiver receiver)
        {
            // Uncheck all the parameters.
            foreach (CheckboxConfigurationParameter parameter in Parameters.OfType<CheckboxConfigurationParameter>())
            {
                parameter.IsChecked = false;
            }
            // The cast requires a UbloxReceiver; any other IGnssReceiver throws
            // InvalidCastException here, after the checkboxes have already been cleared.
            PollGnssSystemConfigurationCommand pollResponse = ((UbloxReceiver) receiver).RetrieveGnssConstellations();
            // A response with no blocks or no block count is treated as a failed poll.
            if (pollResponse.ConfigBlocks == null || !pollResponse.NumberOfConfigurationBlocks.HasValue)
            {
                throw new ReceiverCommandFailedException(string.Format("Failed to refresh {0}", DisplayName));
            }
            foreach (GnssSystemConfigBlock block in pollResponse.ConfigBlocks)
            {
                // Blocks for constellations that have no checkbox, such as the skipped ones, find
                // no parameter and are ignored.
                CheckboxConfigurationParameter<GnssConstellations> parameter = Parameters.OfType<CheckboxConfigurationParameter<GnssConstellations>>().FirstOrDefault(c => c.ID == block.GnssId);
                if (parameter != null) parameter.IsChecked = block.Enable;
            }
        }

        public override void Save(IGnssReceiver receiver)
        {
            // Save polls the current configuration instead of relying on the last Refresh, so the
            // comparison below reflects the receiver's present state.
            PollGnssSystemConfigurationCommand pollResponse = ((UbloxReceiver) receiver).RetrieveGnssConstellations();
            // The outgoing command repeats the polled tracking channel count, so when that count
            // is missing nothing is sent.
            if (pollResponse == null || !pollResponse.NumberOfTrackingChannelsToUse.HasValue)
            {
                throw new ReceiverCommandFailedException(string.Format("Failed to save {0} because existing GNSS configuration could not be retrieved", DisplayName));
            }
            // Only changed constellations are collected; when none differ, the command is still
            // sent with zero blocks.
            List<GnssSystemConfigBlock> changedSystems = new List<GnssSystemConfigBlock>();
            foreach (CheckboxConfigurationParameter<GnssConstellations> parameter in Parameters.OfType<CheckboxConfigurationParameter<GnssConstellations>>())
            {
                // FirstOrDefault over structs yields a default block when no id matches, so the id
                // is compared again before the block's Enable flag is used.
                GnssSystemConfigBlock existing = pollResponse.ConfigBlocks.FirstOrDefault(b => b.GnssId == parameter.ID);
                bool isEnabled = existing.GnssId == parameter.ID && existing.Enable;
                // Example: GLONASS is unchecked while the receiver reports it enabled, which gives
                // a block with id GLONASS, 7 reserved and 16 maximum channels, enable false and
                // mask 0x01.
                if (parameter.IsChecked && !isEnabled
                    || !parameter.IsChecked && isEnabled)
                {
                    receiver.Logger.InfoFormatted("Changing GNSS system {0} to {1}", parameter.ID, parameter.IsChecked ? "ENABLED" : "DISABLED");
                    // GetMinTracking fills the reserved-channel slot of the block and
                    // GetMaxTracking fills the maximum-channel slot.
                    changedSystems.Add(new GnssSystemConfigBlock(
                        (byte)parameter.ID,
                        GetMinTracking(parameter.ID),
                        GetMaxTracking(parameter.ID),
                        parameter.IsChecked,
                        GetSignalConfigurationMask(parameter.ID)));
                }
            }
            GnssSystemConfigurationCommand command = new GnssSystemConfigurationCommand(pollResponse.NumberOfTrackingChannelsToUse.Value, changedSystems.ToArray());
            receiver.SendCommand(command, true);
        }

        #region private methods

        /// <summary>
        /// Returns 0x01 for every constellation except QZSS, which gets 0x05; CreatePayload writes
        /// this byte twice per block.
        /// </summary>
        private byte GetSignalConfigurationMask (GnssConstellations id)
        {
            switch (id)
            {
                case GnssConstellations.Gps:
                    return 0x01;
                case GnssConstellations.Sbas:
                    return 0x01;
                case GnssConstellations.Galileo:
                    return 0x01;
                case GnssConstellations.BeiDou:
                    return 0x01;
                case GnssConstellations.Imes:
                    return 0x01;
                case GnssConstellations.Qzss:
                    return 0x05;
                case GnssConstellations.Glonass:
                    return 0x01;
                default:
                    throw new ArgumentOutOfRangeException(nameof(id), id, null);
            }
        }

        /// <summary>
        /// Gives the upper channel limit for each constellation; each is at least the matching
        /// GetMinTracking value, for example GPS allows 7 to 16 and SBAS 1 to 3.
        /// </summary>
        private byte GetMaxTracking(GnssConstellations id)
        {
            switch (id)
            {
                case GnssConstellations.Gps:
                    return 16;
                case GnssConstellations.Sbas:
                    return 3;
                case GnssConstellations.Galileo:
                    return 4;
                case GnssConstellations.BeiDou:
                    return 16;
                case GnssConstellations.Imes:
                    return 5;
                case GnssConstellations.Qzss:
                    return 5;
                case GnssConstellations.Glonass:
                    return 16;
                default:
                    throw new ArgumentOutOfRangeException(nameof(id), id, null);
            }
        }

        /// <summary>
        /// Gives the channels reserved in each block Save sends: 7 for GPS, BeiDou and GLONASS, 1
        /// for SBAS and 0 for the rest.
        /// </summary>
        private byte GetMinTracking(GnssConstellations id)
        {
            switch (id)
            {
                case GnssConstellations.Gps:
                    return 7;
                case GnssConstellations.Sbas:
                    return 1;
                case GnssConstellations.Galileo:
                    return 0;
                case GnssConstellations.BeiDou:
                    return 7;
                case GnssConstellations.Imes:
                    return 0;
                case GnssConstellations.Qzss:
                    return 0;
                case GnssConstellations.Glonass:
                    return 7;
                default:
                    throw new ArgumentOutOfRangeException(nameof(id), id, null);
            }
        }

        #endregion // private methods
    }
}
