/*
 * Shows read-only subscription status for a receiver: active features, expiry text and the
 * electronic serial number. Refresh asks the receiver for subscription and receiver info only on
 * the first call or after Save, then builds the display texts from the receiver's
 * ActiveSubscription data. Save does nothing but arm that re-query. The configuration disables
 * itself and stops when the receiver has no valid active configuration to send commands through.
 */
using System;
using System.Collections.Generic;
using GARRINIX.Devices.Configurations;

namespace GARRINIX.Devices.Hemisphere
{
	internal class HemisphereSubscriptionConfiguration : ReceiverConfiguration
	{
		private readonly DisplayTextConfigurationParameter _activationsAndSubscriptionsParameter;
		private readonly DisplayTextConfigurationParameter _temporarySubscriptionsParameter;
		private readonly DisplayTextConfigurationParameter _expiringSubscriptionsParameter;
		private readonly DisplayTextConfigurationParameter _receiverSerialNumberParameter;

		/// <summary>
		/// Starts true so the first Refresh queries the receiver. Refresh clears it, and Save sets
		/// it again.
		/// </summary>
		private bool _forceRefresh = true;

		public HemisphereSubscriptionConfiguration() : base((int)HemisphereConfigurations.Subscription)
		{
			DisplayName = "Activations and Subscriptions";
			Description = "View and configure receiver activations and subscriptions.";

			_activationsAndSubscriptionsParameter = new DisplayTextConfigurationParameter(this, "Active") { Description = "Activations and subscriptions active on this receiver." };
			Parameters.Add(_activationsAndSubscriptionsParameter);

			_expiringSubscriptionsParameter = new DisplayTextConfigurationParameter(this, "Expiration") { Description = "Currently active subscriptions will expire on this date." };
			Parameters.Add(_expiringSubscriptionsParameter);

			_receiverSerialNumberParameter = new DisplayTextConfigurationParameter(this, "ESN") {Description = "Electronic Serial Number for the receiver in this Geode" };
			Parameters.Add(_receiverSerialNumberParameter);

		}

		public override void Refresh(IGnssReceiver receiver)
		{
			var hemisphereReceiver = (HemisphereReceiver)receiver;
			//if there isn't a port we can send these types of commands to, disable this configuration
			if (hemisphereReceiver.GetValidActiveConfiguration(true) == null)
			{
				IsEnabled = false;
				return;
			}

			if (_forceRefresh)
				hemisphereReceiver.RetrieveJkShowSubscriptionInfo();

			// Receiver info is also requested whenever the serial number is still blank, even
			// without a forced refresh.
			if (_forceRefresh || string.IsNullOrWhiteSpace(hemisphereReceiver.ReceiverInfo?.SerialNumber))
				hemisphereReceiver.SendCommand(HemisphereCommands.ReceiverInfo, true);

			_forceRefresh = false;


            _receiverSerialNumberParameter.DisplayText = hemisphereReceiver.ReceiverInfo.SerialNumber;

            var allActive = hemisphereReceiver.ActiveSubscription.AllActive;
			var expiration = hemisphereReceiver.ActiveSubscription.SubscriptionsExpirationDate;
			// Only features that are both active and expirable are named in the expiration text.
			var expiringActive = allActive & SubscriptionFeatures.ExpirableSubscriptions;
			// The expiration date is compared with local current time.
			var expired = expiration < DateTime.Now;
			var expiredText = expired ? "expired on" : "will expire";
			// An expiration year more than 25 years from the current year counts as no usable date
			// and shows the None text, as does having no expirable feature active. Otherwise the
			// text lists those features, then "expired on" or "will expire", then the month name,
			// day and four-digit year.
			_expiringSubscriptionsParameter.DisplayText = Math.Abs(expiration.Year - DateTime.Now.Year) > 25 || expiringActive == SubscriptionFeatures.None ? SubscriptionFeatures.None.ToFriendlyString() : $"{expiringActive.ToFriendlyString()} {expiredText} {expiration:MMMM d, yyyy}";

			var temporaryFeaturesCollection = new List<string>();

			// Downgrade features are listed first in the joined text, followed by the active
			// features.
			if (hemisphereReceiver.ActiveSubscription.DowngradeFeatures > 0)
				temporaryFeaturesCollection.AddRange(hemisphereReceiver.ActiveSubscription.DowngradeFeatures.ToFriendlyStringCollection());

			// Once the date has passed, expirable features are dropped from the active list.
			// SubscriptionOverride is never listed.
			var activeFeatures = (expired ? allActive & ~expiringActive : allActive) & ~SubscriptionFeatures.SubscriptionOverride;
			if (activeFeatures > 0)
				temporaryFeaturesCollection.AddRange(activeFeatures.ToFriendlyStringCollection());

			_activationsAndSubscriptionsParameter.DisplayText = string.Join(", ", temporaryFeaturesCollection); ;
		}

		public override void Save(IGnssReceiver receiver)
		{
			_forceRefresh = true;
		}
	}
}
