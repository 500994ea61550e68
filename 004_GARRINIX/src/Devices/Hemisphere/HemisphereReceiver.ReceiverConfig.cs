/*
 * Manages a Hemisphere receiver's output rate as a pick list. Refresh reads the current rate from
 * the receiver's active JSHOW configuration, using the highest rate among ASC and BIN messages on
 * the selected port. It stores the subscription's cap in MaximumRate so the list offers only
 * allowed rates, then selects the matching item. Save takes the chosen rate and resends each ASC
 * or BIN message on that port whose rate differs. Each rate is capped first per message type and
 * then by the subscription. Afterwards Save expires the active configuration so the next read
 * fetches fresh data.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GARRINIX.Devices.Commands;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Devices.Hemisphere
{
	internal class UpdateRateConfiguration : ReceiverConfiguration
	{
		/// <summary>
		/// The single pick-list parameter added here is the one that Save and Refresh fetch with
		/// Parameters.First().
		/// </summary>
		public UpdateRateConfiguration() : base(HemisphereConfigurations.UpdateRate)
		{
			DisplayName = Resources.UpdateRate;
			Description = Resources.UpdateRateDescription;
			Parameters.Add(new ReceiverUpdateRateParameter(this));
		}

		public override void Save(IGnssReceiver receiver)
		{
			// Casting to HemisphereReceiver throws for any other receiver type.
			var hemisphere = (HemisphereReceiver) receiver;
			var updateRateParam = (ReceiverUpdateRateParameter) Parameters.First();
			if (updateRateParam.SelectedItem == null)
			{
				receiver.Logger.Warn("No update rate selected to save");
				return;
			}

			var selectedUpdateRate = 0d;
			var activeConfiguration = hemisphere.GetValidActiveConfiguration(false);
			if (activeConfiguration != null && activeConfiguration.Response != null)
			{
				selectedUpdateRate = GetUpdateRateFromConfiguration(activeConfiguration, hemisphere);
			}

			// A rate of zero means no configuration was read or no matching message was found. The
			// warning carries an action that, when run, enables ASC output through
			// SetValidConfiguration.
			if (selectedUpdateRate <= 0)
			{
				var warningVars = new[]
				{
					new Tuple<Action, string>(() => { hemisphere.SetValidConfiguration(JshowCommand.JshowType.Asc, false, false); }, Resources.EnableASC)
				};
				throw new ConfigurationWarningException(
					Resources.UpdateConfigurationWarning,
					Resources.NoLoggingEnabled,
					warningVars);
			}

			var updateRate = (ReceiverUpdateRates) updateRateParam.SelectedItem.Item;

			// The target is stored before the expiry check, so an expired configuration keeps the
			// new target but no commands are sent.
			hemisphere.TargetUpdateRate = updateRate;

			// activeConfiguration cannot be null here, because that case already threw above, so
			// only Expired returns early.
			if (activeConfiguration == null || activeConfiguration.Expired)
			{
				return;
			}

			var responses = activeConfiguration.Response ?? new ConcurrentDictionary<JshowCommand.JshowType, List<JshowResponse>>();

			var selectedPort = hemisphere.PortToConfigure.GetOtherPortString(hemisphere.ConnectedPort);

			foreach (var responseList in responses)
			{
				if (responseList.Key != JshowCommand.JshowType.Asc && responseList.Key != JshowCommand.JshowType.Bin)
				{
					continue;
				}
				foreach (var response in responseList.Value)
				{
					ChangeConfigurationUpdateRate(hemisphere, responseList.Key, response, selectedPort, updateRate);
				}
			}

			// Expiring after the loop makes the next GetValidActiveConfiguration call fetch the
			// settings just changed.
			hemisphere.ExpireActiveConfiguration();
		}

		/// <summary>
		/// Data[0] holds the message id and GetDouble(1) its current rate. Any exception is logged
		/// and swallowed, so one bad response does not stop the other messages in Save's loop.
		/// </summary>
		private static void ChangeConfigurationUpdateRate(HemisphereReceiver hemisphere, JshowCommand.JshowType type, JshowResponse response, string selectedPort, ReceiverUpdateRates updateRate)
		{
			try
			{
				var commandId = string.Empty;
				var isMatch = false;
				if (type == JshowCommand.JshowType.Asc || type == JshowCommand.JshowType.Bin)
				{
					commandId = response.Data[0];
					isMatch = hemisphere.IsJshowDataFromSelectedPort(response, selectedPort);
				}
				if (!isMatch)
				{
					return;
				}
				var existingUpdateRate = response.GetDouble(1);
				SendCommand(commandId, hemisphere, updateRate, existingUpdateRate, type);
			}
			catch (Exception ex)
			{
				hemisphere.Logger.ErrorFormatted("Failed to change update rate for {0}", response);
				hemisphere.Logger.Error(ex.Message, ex);
			}
		}

		private static void SendCommand(string commandId, HemisphereReceiver hemisphere, ReceiverUpdateRates updateRate, double existingUpdateRate, JshowCommand.JshowType type)
		{
			// Compares the requested rate, before capping, with the current one. If they differ
			// but the cap brings the rate back to the current value, the command is still sent.
			if (updateRate != existingUpdateRate.ToUpdateRate())
			{
				updateRate = GetMaxAllowedRate(commandId, hemisphere, updateRate);
				ReceiverCommand command;
				if (type == JshowCommand.JshowType.Bin)
				{
					// A BIN message id must parse as an integer. Otherwise Convert throws, and
					// ChangeConfigurationUpdateRate catches and logs the error.
					command = new JBinCommand((HemisphereBinaryMessages) Convert.ToInt32(commandId), updateRate);
				}
				else
				{
					command = new JascCommand(commandId, updateRate);
				}
				hemisphere.Logger.Debug("Changing update rate");
				hemisphere.SendConfigurationCommand(command, true);
			}
		}

		/// <summary>
		/// The result is the smaller of the per-message cap and the subscription's maximum. For
		/// example, a request of Twenty for an RMC message is first capped to Ten; a subscription
		/// maximum of Five then gives Five. A cap of One or lower returns before the subscription
		/// is read.
		/// </summary>
		protected internal static ReceiverUpdateRates GetMaxAllowedRate(string commandId, IGnssReceiver receiver, ReceiverUpdateRates updateRate)
		{
			var max = GetMaximumAllowedMessageRate(commandId, updateRate);
			if (max <= ReceiverUpdateRates.One)
			{
				return max;
			}

			// Limit update rate according to hardware after above check
			// in case NMEA message would go over 10Hz
			var hemisphere = (HemisphereReceiver) receiver;
			// The requested rate is replaced here, which is safe because max is already no higher
			// than the request.
			updateRate = hemisphere.ActiveSubscription.GetMaxUpdateRate(hemisphere);
			if (updateRate < max)
			{
				return updateRate;
			}
			else
			{
				return max;
			}
		}

		/// <summary>
		/// Matching is by substring, so a GSV id such as "GPGSV" with Five requested returns One. A
		/// BIN id matches when it contains both "BIN" and one of the listed numbers anywhere. RMC
		/// is capped at Ten. Any other id returns the request unchanged.
		/// </summary>
		private static ReceiverUpdateRates GetMaximumAllowedMessageRate(string commandId, ReceiverUpdateRates updateRate)
		{
			// GPS Messages that must be 1Hz,GLONASS Messages that must be 1Hz
			if (commandId.Contains("ALM") ||
			    commandId.Contains("DTM") ||
			    commandId.Contains("GBS") ||
			    commandId.Contains("GSA") ||
			    commandId.Contains("GST") ||
			    commandId.Contains("GSV") ||
			    commandId.Contains("RRE") ||
			    commandId.Contains("INTLT") ||
			    commandId.Contains("GRS") ||
			    commandId.Contains("D1") ||
			    (commandId.Contains("BIN") && commandId.Contains("2")) ||
			    (commandId.Contains("BIN") && commandId.Contains("35")) ||
			    (commandId.Contains("BIN") && commandId.Contains("36")) ||
			    (commandId.Contains("BIN") && commandId.Contains("62")) ||
			    (commandId.Contains("BIN") && commandId.Contains("65")) ||
			    (commandId.Contains("BIN") && commandId.Contains("69")) ||
			    (commandId.Contains("BIN") && commandId.Contains("80")) ||
			    (commandId.Contains("BIN") && commandId.Contains("89")) ||
			    (commandId.Contains("BIN") && commandId.Contains("92")) ||
			    (commandId.Contains("BIN") && commandId.Contains("94")) ||
			    (commandId.Contains("BIN") && commandId.Contains("95")) ||
			    (commandId.Contains("BIN") && commandId.Contains("98")) ||
			    (commandId.Contains("BIN") && commandId.Contains("99")) ||
			    (commandId.Contains("BIN") && commandId.Contains("100")))
			{
				if (updateRate > ReceiverUpdateRates.One)
				{
					return ReceiverUpdateRates.One;
				}
				else
				{
					return updateRate;
				}
			}
			else if (commandId.Contains("RMC"))
			{
				if (updateRate > ReceiverUpdateRates.Ten)
				{
					updateRate = ReceiverUpdateRates.Ten;
				}
				return updateRate;
			}

			return updateRate;
		}

		/// <summary>
		/// Null until Refresh finds an active subscription. While null, IsEligible applies no upper
		/// limit.
		/// </summary>
		public ReceiverUpdateRates? MaximumRate { get; set; }

		/// <summary>
		/// The measured rate picks the item whose range contains it. For example, 0.5 Hz selects
		/// One and 4 Hz selects Five, because Four has no branch and 4 falls in Five's range above
		/// 2 and up to 5. Rates of zero or below, or above 20, clear the selection.
		/// </summary>
		public override void Refresh(IGnssReceiver receiver)
		{
			var hemisphere = (HemisphereReceiver) receiver;
			double updateRate;
			var activeConfiguration = hemisphere.GetValidActiveConfiguration(false);

			if (activeConfiguration != null && activeConfiguration.Response != null)
			{
				updateRate = GetUpdateRateFromConfiguration(activeConfiguration, hemisphere);
			}
			else
			{
				// With no configuration or no response, the selection and maximum are left as they were.
				receiver.Logger.Error("Failed to refresh update rate");
				return;
			}

			var updateRateParam = (ReceiverUpdateRateParameter) Parameters.First();
			//Update configuration parameter for maximum rate
			if (hemisphere.ActiveSubscription != null)
			{
				var max = hemisphere.ActiveSubscription.GetMaxUpdateRate(hemisphere);
				MaximumRate = max;
				// MaximumRate must be set before this event is raised, because IsEligible reads it
				// while the list is rebuilt.
				updateRateParam.RaiseAvailableItemsChanged();
			}

			if (updateRate <= 0 || updateRate > 20)
			{
				updateRateParam.SelectedItem = null;
			}
			else
			{
				foreach (var item in updateRateParam.AvailableItems)
				{
					var enumValue = (ReceiverUpdateRates) item.Item;
					hemisphere.TargetUpdateRate = enumValue;
					switch (enumValue)
					{
						case ReceiverUpdateRates.Zero:
							if (updateRate <= 0)
							{
								updateRateParam.SelectedItem = item;
								return;
							}
							break;
						case ReceiverUpdateRates.One:
							if (updateRate <= 1 && updateRate > 0)
							{
								updateRateParam.SelectedItem = item; 
								return;
							}
							break;
						case ReceiverUpdateRates.Two:
							if (updateRate <= 2 && updateRate > 1)
							{
								updateRateParam.SelectedItem = item;
								return;
							}
							break;
						case ReceiverUpdateRates.Five:
							if (updateRate <= 5 && updateRate > 2)
							{
								updateRateParam.SelectedItem = item;
								return;
							}
							break;
						case ReceiverUpdateRates.Ten:
							// Ten has no lower bound, so it relies on the lower rates having
							// matched first.
							if (updateRate <= 10)
							{
								updateRateParam.SelectedItem = item;
								return;
							}
							break;
						case ReceiverUpdateRates.Twenty:
							// Values above 20 were rejected earlier, so only exactly 20 reaches
							// this case.
							if (updateRate >= 20)
							{
								updateRateParam.SelectedItem = item;
								return;
							}
							break;
						case ReceiverUpdateRates.Four:
							break;
					}
				}
			}

			//Make sure we actually get a valid configuration
			hemisphere.GetValidActiveConfiguration(false);
		}

		/// <summary>
		/// Takes the maximum of GetDouble(1) over ASC and BIN responses for the selected port. ASC
		/// ids must start with "G", case-insensitively, while BIN ids only need to be non-empty.
		/// Concatenating 0 makes Max return 0 for an empty set instead of throwing. For example, an
		/// ASC GPGGA at 5 and a BIN message at 10 give 10.
		/// </summary>
		private static double GetUpdateRateFromConfiguration(JshowCommand configuration,
			HemisphereReceiver hemisphere)
		{
			var selectedPort = hemisphere.PortToConfigure.GetOtherPortString(hemisphere.ConnectedPort);
			var selectedUpdateRate = 0D;

			selectedUpdateRate = (from item in configuration.Response
					where item.Key == JshowCommand.JshowType.Asc || item.Key == JshowCommand.JshowType.Bin
					from response in item.Value
					where hemisphere.IsJshowDataFromSelectedPort(response, selectedPort)
					let message = response.Data[0]
					where !String.IsNullOrEmpty(message) &&
					      (message.ToUpperInvariant().StartsWith("G") || item.Key == JshowCommand.JshowType.Bin)
					select response.GetDouble(1))
				.Concat(new[] {selectedUpdateRate}).Max();

			return selectedUpdateRate;
		}

		internal class ReceiverUpdateRateParameter : EnumPickListConfigurationParameter<ReceiverUpdateRates>
		{
			private readonly UpdateRateConfiguration _updateRateConfig;

			public ReceiverUpdateRateParameter(UpdateRateConfiguration parent) : base(parent)
			{
				_updateRateConfig = parent;
			}

			/// <summary>
			/// Rates above MaximumRate are dropped first. Of the rest, only One, Two, Five, Ten and
			/// Twenty are offered, so Zero, Four and FiveSeconds never appear in the list.
			/// </summary>
			protected override bool IsEligible(PickListItem value, ReceiverUpdateRates enumValue)
			{
				if (_updateRateConfig.MaximumRate.HasValue)
				{
					if (enumValue > _updateRateConfig.MaximumRate.Value)
					{
						return false;
					}
				}
				switch (enumValue)
				{
					case ReceiverUpdateRates.One:
					case ReceiverUpdateRates.Two:
					case ReceiverUpdateRates.Five:
					case ReceiverUpdateRates.Ten:
					case ReceiverUpdateRates.Twenty:
						return true;
					default:
						return false;
				}
			}

			/// <summary>
			/// Any enum value without a resource string throws ArgumentOutOfRangeException.
			/// </summary>
			protected override string GetDisplayValue(ReceiverUpdateRates type)
			{
				switch (type)
				{
					case ReceiverUpdateRates.Zero:
						return Resources.Off;
					case ReceiverUpdateRates.One:
						return Resources.Rate1Hz;
					case ReceiverUpdateRates.Two:
						return Resources.Rate2Hz;
					case ReceiverUpdateRates.Four:
						return Resources.Rate4Hz;
					case ReceiverUpdateRates.Five:
						return Resources.Rate5Hz;
					case ReceiverUpdateRates.Ten:
						return Resources.Rate10Hz;
					case ReceiverUpdateRates.Twenty:
						return Resources.Rate20Hz;
					case ReceiverUpdateRates.FiveSeconds:
						return Resources.Rate5Sec;
					default:
						throw new ArgumentOutOfRangeException(nameof(type), type, null);
				}
			}
		}
	}
}
