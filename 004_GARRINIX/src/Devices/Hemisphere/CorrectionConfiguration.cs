/*
 * Reads and writes which differential correction sources a Hemisphere receiver uses, through a
 * single CorrectionsParameter pick list. Refresh queries the JDIFFX include list, maps it to a
 * CorrectionOption, and selects the matching pick-list item. Save checks the ATLAS subscription,
 * then sends exclude and include commands, a saved differential-mode command and ATLAS-related
 * settings, and finally expires the receiver's active configuration. CurrentCorrectionOption links
 * the two: Refresh sets it from the device, and Save sets it to the option just applied.
 */
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARRINIX.Devices.Hemisphere
{
    internal class CorrectionConfiguration : ReceiverConfiguration
    {
        public readonly HemisphereReceiver HemisphereReceiver;
        /// <summary>
        /// Null until a query succeeds or a save runs. Unknown when the reported sources match none
        /// of the known sets.
        /// </summary>
        public CorrectionOption? CurrentCorrectionOption { get; set; }

        public CorrectionConfiguration(HemisphereReceiver hemisphere)
            :
            base(ConfigurationPriority.CorrectionSource)
        {
            HemisphereReceiver = hemisphere;
            DisplayName = "Correction Source";
            Description = "Sets the correction sources to use. Auto will allow less precise corrections as fallback options.";

            // The only parameter, which Refresh and Save reach through Parameters.First().
            Parameters.Add(new CorrectionsParameter(this));
        }

        public override void Refresh(IGnssReceiver receiver)
        {
            //jdiffx returns an error if no valid options in the "include" are found, eg we have no active subscription and sent SBAS
            //in this case we attempt to reset the include options back to NONE and retry the query
            JDiffXCommand command = new JDiffXCommand(JDiffXCommandTypes.INCLUDE);
            command.FailSilently = true;

            DeviceCommandResult result = receiver.SendCommand(command, wait: true);
            if(!result.CompletedSuccessfully)
            {
                command = new JDiffXCommand(JDiffXCommandTypes.INCLUDE, "JDIFFX,INCLUDE");
                result = receiver.SendCommand(command, wait: true);
            }

            // If both queries fail, CurrentCorrectionOption keeps its previous value, and the pick
            // list is still synced to that value below.
            if(result.CompletedSuccessfully)
                CurrentCorrectionOption = DetermineCurrentCorrectionOption(command.IncludeDifferentialTypes);

            CorrectionsParameter parameter = (CorrectionsParameter)Parameters.First();
            // Selects the first item whose option equals the current one. If nothing matches, for
            // example when the current option is null, the selection is left as it was.
            foreach(PickListItem pickListItem in parameter.AvailableItems)
            {
                if((CorrectionOption)pickListItem.Item == CurrentCorrectionOption)
                {
                    parameter.SelectedItem = pickListItem;
                    break;
                }
            }
        }

        /// <summary>
        /// Both sides are sorted, so the order the receiver reports sources in does not matter. The
        /// sets are tried in the order Auto, ATLAS, NTRIP, SBAS. A list with extra or repeated
        /// entries matches none of them and gives Unknown. An empty list gives None unless one of
        /// the source sets is itself empty.
        /// </summary>
        private static CorrectionOption DetermineCurrentCorrectionOption(List<CorrectionSourceType> includeDifferentialTypes)
        {
            IOrderedEnumerable<CorrectionSourceType> sortedResult = includeDifferentialTypes.OrderBy(x => x);

            if(sortedResult.SequenceEqual(JDiffXCommand.AutoSources.OrderBy(y => y)))
                return CorrectionOption.Auto;
            if(sortedResult.SequenceEqual(JDiffXCommand.AtlasSources.OrderBy(y => y)))
                return CorrectionOption.ATLAS;
            if(sortedResult.SequenceEqual(JDiffXCommand.NtripSources.OrderBy(y => y)))
                return CorrectionOption.NTRIP;
            if(sortedResult.SequenceEqual(JDiffXCommand.SbasSources.OrderBy(y => y)))
                return CorrectionOption.SBAS;
            if(!sortedResult.Any())
                return CorrectionOption.None;

            return CorrectionOption.Unknown;
        }

        public override void Save(IGnssReceiver receiver)
        {
            CorrectionOption selectedCorrectionOption = (CorrectionOption)((CorrectionsParameter)Parameters.First()).SelectedItem.Item;

            HemisphereReceiver receiverSave = receiver as HemisphereReceiver;

            // The subscription check throws before any command is sent, so the device is left as
            // it was.
            if(selectedCorrectionOption == CorrectionOption.ATLAS && !receiverSave.ActiveSubscription.IsAtlasSubscriptionActive)
                throw new ConfigurationWarningException("An ATLAS subscription is required to use this feature.", "ATLAS subscription not found");

            // Sources are set first, then the differential mode, then the extra ATLAS settings.
            // The active configuration is expired only after all of them have been sent.
            SetDifferentialSources(receiverSave, selectedCorrectionOption);
            SetDifferentialMode(receiverSave, selectedCorrectionOption);
            ApplyExtraConfigurations(receiverSave, selectedCorrectionOption);
            receiverSave.ExpireActiveConfiguration();
        }

        /// <summary>
        /// For a non-Auto option, every auto source not wanted is excluded, then the wanted ones
        /// are included. For None, the wanted list is empty, so every auto source is excluded and
        /// no include is sent. Command results are not checked before CurrentCorrectionOption is
        /// updated.
        /// </summary>
        private void SetDifferentialSources(HemisphereReceiver receiver, CorrectionOption selectedCorrectionOption)
        {
            List<CorrectionSourceType> correctionsToEnable = GetCorrectionSourceTypesForSaving(selectedCorrectionOption);

            //for non-auto options, disable all auto options, than selectively enable the appropriate one(s) using correctionOption
            if(selectedCorrectionOption != CorrectionOption.Auto)
            {
                var correctionsToDisable = JDiffXCommand.AutoSources
                    .Where(x => !correctionsToEnable.Contains(x))
                    .ToList();

                JDiffXCommand command = new JDiffXCommand(JDiffXCommandTypes.EXCLUDE, correctionsToDisable);
                receiver.SendCommand(command, wait: true);
            }

            if(selectedCorrectionOption != CorrectionOption.None)
            {
                JDiffXCommand command = new JDiffXCommand(JDiffXCommandTypes.INCLUDE, correctionsToEnable);
                receiver.SendCommand(command, wait: true);
            }

            //fallback, should be getting a proper one from differential mode command
            receiver.LastCorrectionMatchTimeStamp = null;

            CurrentCorrectionOption = selectedCorrectionOption;
        }

        private void SetDifferentialMode(HemisphereReceiver receiver,
            CorrectionOption selectedCorrectionOption)
        {
            // Auto uses LBAND when an ATLAS subscription is active and WAAS otherwise. None and
            // NTRIP both use NONE. Any other option sends nothing.
            string differentialMode;
            switch(selectedCorrectionOption)
            {
                case CorrectionOption.Auto:
                    differentialMode = receiver.ActiveSubscription.IsAtlasSubscriptionActive
                        ? "LBAND"
                        : "WAAS";
                    break;
                case CorrectionOption.ATLAS:
                    differentialMode = "LBAND"; break;
                case CorrectionOption.SBAS:
                    differentialMode = "WAAS"; break;
                case CorrectionOption.None:
                case CorrectionOption.NTRIP:
                    differentialMode = "NONE"; break;
                default:
                    return;
            }

            //(my) manual pages 6-30, 6-31 display syntax without the "@Header" portion at the start
            string command = $",{differentialMode},SAVE";
            JDiffCommand saveCommand = new JDiffCommand(command);
            receiver.SendCommand(saveCommand, wait: true);
        }

        private void ApplyExtraConfigurations(HemisphereReceiver receiver, CorrectionOption selectedCorrectionOption)
        {
            // ATLAS, or Auto with an active subscription, enables automatic frequency selection
            // and ATLAS diagnostic output. Every other option turns the diagnostics off, and NTRIP
            // also prompts the user to finish setting up NTRIP.
            if(selectedCorrectionOption == CorrectionOption.ATLAS
                || (selectedCorrectionOption == CorrectionOption.Auto
                    && receiver.ActiveSubscription.IsAtlasSubscriptionActive))
            {
                receiver.SendAutoJFreqCommand(true);
                receiver.SendEnableAtlasDiagnosticOutput();
            }
            else
            {
                receiver.SendDisableAtlasDiagnosticOutput();

                if(selectedCorrectionOption == CorrectionOption.NTRIP)
                {
                    NotificationHelper.SendUser(this,
                        new NotificationArgs(
                            "NTRIP must also be configured and activated before it will be applied.",
                            "Configure NTRIP", Severity.Normal, UserNotificationActionGroup.NtripConfiguration));
                }
            }
        }

        /// <summary>
        /// Returns JDiffXCommand's own lists for the named options, so callers only read them.
        /// Unknown, and any value not listed, throws before any command is sent.
        /// </summary>
        private static List<CorrectionSourceType> GetCorrectionSourceTypesForSaving(
            CorrectionOption selectedCorrectionOption)
        {
            switch(selectedCorrectionOption)
            {
                case CorrectionOption.Auto:
                    return JDiffXCommand.AutoSources;
                case CorrectionOption.ATLAS:
                    return JDiffXCommand.AtlasSources;
                case CorrectionOption.SBAS:
                    return JDiffXCommand.SbasSources;
                case CorrectionOption.NTRIP:
                    return JDiffXCommand.NtripSources;
                case CorrectionOption.None:
                    return new List<CorrectionSourceType>();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
