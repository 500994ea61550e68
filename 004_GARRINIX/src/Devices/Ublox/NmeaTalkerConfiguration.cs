/*
 * Reads and writes the receiver's NMEA talker ID through a single pick-list parameter. Refresh
 * polls the NMEA protocol settings, selects the reported main talker ID, and keeps the poll result
 * in _refreshCommand. Save reuses that result, or polls again when there is none or it lacks a
 * Filter value. It then sends back every polled field unchanged except the main and GSV talker
 * IDs, so calling Refresh first saves a second poll.
 */
using JetBrains.Annotations;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Ublox
{
    class NmeaTalkerConfiguration : ReceiverConfiguration
    {
        private readonly UbloxNmeaTalkerParameter _nmeaTalkerParameter;
        /// <summary>
        /// Holds the last poll result, shared by Refresh and Save so that Save can resend the
        /// settings it does not change.
        /// </summary>
        private PollNmeaProtocolCommand _refreshCommand;

        public NmeaTalkerConfiguration() 
            : base(ConfigurationParameterTypes.NmeaTalkerId)
        {
            DisplayName = Resources.NmeaTalkerId;
            Description = Resources.NmeaTalkerIdDescription;

            _nmeaTalkerParameter = new UbloxNmeaTalkerParameter(this);
            Parameters.Add(_nmeaTalkerParameter);
        }

        public override void Refresh([NotNull] IGnssReceiver receiver)
        {
            _refreshCommand = new PollNmeaProtocolCommand();
            receiver.SendCommand(_refreshCommand, true);

            // Refresh requires both talker IDs. If either is missing it throws before the
            // parameter selection is touched.
            if (!_refreshCommand.MainTalkerId.HasValue || !_refreshCommand.GsvTalkerId.HasValue)
            {
                throw new ReceiverCommandFailedException(
                    "Failed to refresh NMEA protocol");
            }

            var currentId = (NmeaTalkerIds)_refreshCommand.MainTalkerId.Value;

            receiver.Logger.InfoFormatted("Current talker ID: {0}", currentId);
            _nmeaTalkerParameter.Select(currentId);
        }

        public override void Save(IGnssReceiver receiver)
        {
            // A cached result without a Filter value is discarded and replaced by a fresh poll.
            if (_refreshCommand == null || !_refreshCommand.Filter.HasValue)
            {
                _refreshCommand = new PollNmeaProtocolCommand();
                receiver.SendCommand(_refreshCommand, true);
            }

            // All eight values copied into the configure command must be present, whether they
            // come from the cache or from the new poll.
            if (!_refreshCommand.Filter.HasValue ||
                !_refreshCommand.NmeaVersionByte.HasValue ||
                !_refreshCommand.MaxNumSv.HasValue ||
                !_refreshCommand.Flags.HasValue ||
                !_refreshCommand.GnssToFilter.HasValue ||
                !_refreshCommand.SvNumbering.HasValue ||
                !_refreshCommand.MainTalkerId.HasValue ||
                !_refreshCommand.GsvTalkerId.HasValue)
            {
                throw new ReceiverCommandFailedException(
                    "Failed to refresh the NMEA protocol so that the command could be saved");
            }

            var selectedTalkerId = (NmeaTalkerIds)_nmeaTalkerParameter.SelectedItem.Item;
            var mainTalkerIdValue = (byte)selectedTalkerId;
            // The GSV talker ID is 0 for Auto and 1 for any explicit choice. Choosing Gn therefore
            // sends a main ID of (byte)Gn and a GSV ID of 1.
            var gsvTalkerIdValue = (byte) (selectedTalkerId == NmeaTalkerIds.Auto ? 0 : 1);

            receiver.Logger.InfoFormatted("Updating talker ID to {0}", selectedTalkerId);
            // Every remaining argument comes from the poll, so this write changes only the two
            // talker IDs.
            var command = new ConfigureNmeaProtocolCommand(_refreshCommand.Filter.Value, _refreshCommand.NmeaVersionByte.Value,
                _refreshCommand.MaxNumSv.Value, _refreshCommand.Flags.Value, _refreshCommand.GnssToFilter.Value,
                _refreshCommand.SvNumbering.Value, mainTalkerIdValue, gsvTalkerIdValue, _refreshCommand.BdsTalkerId);

            receiver.SendCommand(command, true);

            // A missing acknowledgement and a false one both count as failure.
            if (!command.Acknowledged.HasValue || !command.Acknowledged.Value)
            {
                throw new ReceiverCommandFailedException(
                    "Failed to set the NMEA protocol. Command was not acknowledged");
            }
        }
    }
}
