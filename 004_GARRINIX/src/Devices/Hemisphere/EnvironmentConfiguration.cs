/*
 * Maps three named receiver environments to a fixed set of enabled JMode values plus a mask angle,
 * and moves a Hemisphere receiver between them. Refresh reads the active configuration that JSHOW
 * reports and selects the matching environment in the pick list, falling back to Custom. Save
 * takes the pick list selection and passes it to ConfigureEnvironment, which reads the current
 * modes and mask; UpdateEnvironment then sends only the commands needed to reach the target.
 * ReceiverModes is the single source of each environment's mode set, used both when matching and
 * when applying.
 */
using System.Collections.Generic;
using System.Linq;
using GARRINIX.Devices.Configurations;
using GARRINIX.Devices.Hemisphere.PELNERO;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Hemisphere
{
    public class EnvironmentConfiguration : ReceiverConfiguration
    {
        /// <summary>
        /// Forest and open sky share a mask angle of 10, so Refresh can tell them apart only by
        /// their mode sets. A case label cannot repeat a value, so the matching switch lists only
        /// OpenSkyMaskAngle.
        /// </summary>
        public const int ForestMaskAngle = 10;
        public const int OpenSkyMaskAngle = 10;
        public const int FastMaskAngle = 5;

        /// <summary>
        /// Forest and fast use identical mode lists and differ only in mask angle; open sky has
        /// SureTrack where the others have SbasR. ReceiverModes returns these shared instances as
        /// they are, so callers must treat them as read only.
        /// </summary>
        protected static readonly ICollection<JMode> ForestModes = new List<JMode>{JMode.GloFix, JMode.Mixed, JMode.SbasR, JMode.NullNmea};
        protected static readonly ICollection<JMode> OpenSkyModes = new List<JMode>{JMode.GloFix, JMode.Mixed, JMode.SureTrack, JMode.NullNmea};
        protected static readonly ICollection<JMode> FastModes = new List<JMode>{JMode.GloFix, JMode.Mixed, JMode.SbasR, JMode.NullNmea};

        public EnvironmentConfiguration():base(HemisphereConfigurations.Environment)
        {
            DisplayName = Resources.Environment;
            Description = Resources.EnvironmentDescription;
            // Save and Refresh fetch this pick list with Parameters.First(), so it has to stay the
            // first parameter added.
            Parameters.Add(new EnvironmentPickList(this));
        }

        /// <summary>
        /// Returns the shared static list for the environment, or an empty list for any other value
        /// such as Custom. For GNS3M and GNS3S it builds a new list without GloFix; for example,
        /// forest then gives Mixed, SbasR and NullNmea, three modes instead of four.
        /// </summary>
        public static ICollection<JMode> ReceiverModes(string receiverModel, ReceiverEnvironment environment)
        {
            ICollection<JMode> allModes;
            switch (environment)
            {
                case ReceiverEnvironment.OpenSky:
                    allModes = OpenSkyModes;
                    break;
                case ReceiverEnvironment.Forest:
                    allModes = ForestModes;
                    break;
                case ReceiverEnvironment.Fast:
                    allModes = FastModes;
                    break;
                default:
                    allModes = new List<JMode>();
                    break;
            }

            if (receiverModel == "GNS3M" || receiverModel == "GNS3S")
            {
                return allModes.Where(x => x != JMode.GloFix).ToList();
            }

            return allModes;
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            // The configuration is disabled while the receiver is queried and re-enabled
            // afterwards, including when no data came back.
            IsEnabled = false;

            var activeConfiguration = ((HemisphereReceiver)receiver).GetValidActiveConfiguration(false);
            // Without a JSHOW response the pick list keeps its previous selection and only a
            // warning is logged.
            if (activeConfiguration.Response != null)
            {
                Refresh(activeConfiguration.Response, receiver);
            }
            else
            {
                receiver.Logger.Warn("Could not determine active environment because JSHOW did not respond with data");
            }

            IsEnabled = true;
        }

        public override void Save(IGnssReceiver receiver)
        {
            var pickList = (EnvironmentPickList)Parameters.First();
            // With nothing selected, Save sends no commands.
            if (pickList.SelectedItem == null)
            {
                return;
            }

            // The pick list item carries the ReceiverEnvironment value itself, which is cast back
            // here.
            var selectedEnvironment = ((ReceiverEnvironment) pickList.SelectedItem.Item);
            ConfigureEnvironment((HemisphereReceiver)receiver, selectedEnvironment);
        }

        /// <summary>
        /// Reads the receiver's current enabled modes and mask before changing anything, so that
        /// UpdateEnvironment can send only the differences. Environments other than open sky,
        /// forest and fast match no case and send nothing.
        /// </summary>
        public static void ConfigureEnvironment(HemisphereReceiver receiver, ReceiverEnvironment environment)
        {
            var config = receiver.GetValidActiveConfiguration(false);
            if (config == null || config.Response == null)
            {
                receiver.Logger.Warn("Failed to save environment setting because JSHOW did not respond");
                return;
            }

            var existingModes = config.Response.GetEnabledModes();
            var existingMask = config.Response.GetMask();
            receiver.Logger.DebugFormatted("Configuring receiver for {0} environment", environment);

            switch (environment)
            {
                case ReceiverEnvironment.OpenSky:
                    var openSkyModes = ReceiverModes(receiver.ReceiverModel, environment);
                    receiver.Logger.Info("Updating receiver environment to open sky");

                    UpdateEnvironment(existingModes, openSkyModes, existingMask, OpenSkyMaskAngle, receiver);

                    break;
                case ReceiverEnvironment.Forest:
                    var forestModes = ReceiverModes(receiver.ReceiverModel, environment);
                    receiver.Logger.Info("Updating receiver environment to forest");

                    UpdateEnvironment(existingModes, forestModes, existingMask, ForestMaskAngle, receiver);

                    break;
                case ReceiverEnvironment.Fast:
                    var fastModes = ReceiverModes(receiver.ReceiverModel, environment);
                    receiver.Logger.Info("Updating receiver environment to fast");

                    UpdateEnvironment(existingModes, fastModes, existingMask, FastMaskAngle, receiver);

                    break;
            }

            // Queries the active configuration again after the commands were sent; the result is
            // not used here.
            receiver.GetValidActiveConfiguration(false);
        }

        /// <summary>
        /// Disables modes first, then enables modes, then adjusts the mask. A null existingModes
        /// skips the disable pass and enables every required mode; a null existingMask always sends
        /// the mask command. Example: moving from GloFix, Mixed, SbasR and NullNmea at mask 10 to
        /// open sky disables SbasR and enables SureTrack, and sends no mask command because 10
        /// already equals 10.
        /// </summary>
        public static void UpdateEnvironment(ICollection<JMode> existingModes, ICollection<JMode> requiredModes, int? existingMask, int requiredMask, IGnssReceiver receiver)
        {          
            if (existingModes != null)
            {
                foreach (var mode in existingModes)
                {
                    if (!requiredModes.Contains(mode))
                    {
                        receiver.Logger.DebugFormatted("Disabling mode {0} for environment",
                            mode);
                        var command = new JModeCommand(mode) {IsDisabled = true};
                        receiver.SendCommand(command);
                    }
                }
            }

            foreach (var mode in requiredModes)
            {
                if (existingModes == null || !existingModes.Contains(mode))
                {
                    receiver.Logger.DebugFormatted("Enabling mode {0} for environment",
                        mode);
                    var command = new JModeCommand(mode);
                    receiver.SendCommand(command);
                }
            }

            // True when the mask is unknown or differs; for example, an existing 10 with a
            // required 5 sends a mask of 5.
            if (!(existingMask.HasValue && existingMask == requiredMask))
            {
                receiver.Logger.DebugFormatted("Updating mask angle from {0} to {1} for environment",
                    existingMask, requiredMask);
                var maskCommand = new JMaskCommand { Value = requiredMask };
                receiver.SendCommand(maskCommand);
            }
        }

        /// <summary>
        /// Classifies the receiver's reported state. The mask angle picks the candidate
        /// environments, and the enabled modes must equal that environment's set exactly. A null or
        /// unmatched mask, no enabled modes, or a mode set that matches nothing all give Custom.
        /// </summary>
        private void Refresh(IReadOnlyDictionary<JshowCommand.JshowType, List<JshowResponse>> response, IGnssReceiver receiver)
        {
            var mask = response.GetMask();
            var modes = response.GetEnabledModes();

            var pickList = (EnvironmentPickList)Parameters.First();

            if (modes == null || modes.Count == 0)
            {
                pickList.Select(ReceiverEnvironment.Custom);
                return;
            }

            switch (mask)
            {
                case FastMaskAngle:
                    // Being fully contained with an equal count acts as set equality, provided the
                    // reported modes hold no duplicates. For example, a GNS3M at mask 5 reporting
                    // Mixed, SbasR and NullNmea matches fast.
                    if (modes.All(mode => ReceiverModes(receiver.ReceiverModel, ReceiverEnvironment.Fast).Contains(mode)) 
                        && modes.Count == ReceiverModes(receiver.ReceiverModel, ReceiverEnvironment.Fast).Count)
                    {
                        pickList.Select(ReceiverEnvironment.Fast);
                        return;
                    }
                    break;
                case OpenSkyMaskAngle:
                    // At mask 10, open sky is tested before forest; the two sets differ in
                    // SureTrack versus SbasR, so at most one of them can match.
                    if (modes
                            .All(mode => ReceiverModes(receiver.ReceiverModel, ReceiverEnvironment.OpenSky).Contains(mode))
                        && modes.Count ==
                        ReceiverModes(receiver.ReceiverModel, ReceiverEnvironment.OpenSky).Count)
                    {
                        pickList.Select(ReceiverEnvironment.OpenSky);
                        return;
                    }

                    if (modes
                            .All(mode => ReceiverModes(receiver.ReceiverModel, ReceiverEnvironment.Forest).Contains(mode))
                        && modes.Count ==
                        ReceiverModes(receiver.ReceiverModel, ReceiverEnvironment.Forest).Count)
                    {
                        pickList.Select(ReceiverEnvironment.Forest);
                        return;
                    }

                    break;
                default:
                    break;
            }

            pickList.Select(ReceiverEnvironment.Custom);
        }
    }
}
