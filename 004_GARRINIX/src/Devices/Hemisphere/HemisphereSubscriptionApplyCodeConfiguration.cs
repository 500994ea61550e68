/*
 * Lets the user enter one or two unlock codes and, on save, sends each code to the receiver. It
 * then re-saves and refreshes the subscription view and refreshes the code-entry configuration.
 * Refresh only clears the entry field. If the Atlas subscription was inactive before the codes
 * were sent, a D1 activation event is sent at the end.
 */
using System.Linq;
using GARRINIX.Devices.Configurations;

namespace GARRINIX.Devices.Hemisphere
{
	internal class HemisphereSubscriptionApplyCodeConfiguration : ReceiverConfiguration
	{
		private readonly StringConfigurationParameter _upgradeSubscriptionKeyParameter;

		public HemisphereSubscriptionApplyCodeConfiguration()
			: base((int)HemisphereConfigurations.SubscriptionsAvailable)
		{
			DisplayName = "Apply Unlock Code";
			Description = "Apply activation or subscription codes to unlock features for this receiver.";

			_upgradeSubscriptionKeyParameter = new StringConfigurationParameter(this, "Code to Apply", UpgradeSubscriptionKeyValidator, true) { Description = "Enter an activation code and save to unlock available subscriptions." };
			Parameters.Add(_upgradeSubscriptionKeyParameter);
		}

		/// <summary>
		/// Blank or null input passes, so an empty field is accepted. Otherwise the trimmed text
		/// must split on ':' into one or two parts of exactly 56 characters each. For example, one
		/// 56-character code passes, two such codes joined by ':' pass, and three parts or any part
		/// of another length fail.
		/// </summary>
		private bool UpgradeSubscriptionKeyValidator(string arg)
		{
			var keys = arg?.Trim().Split(':');
			if (!string.IsNullOrWhiteSpace(arg) && (keys == null || keys.Length > 2 || keys.Any(x => x.Length != 56)))
				return false;
			return true;
		}

		public override void Refresh(IGnssReceiver receiver)
		{
			_upgradeSubscriptionKeyParameter.Value = "";
		}

		public override void Save(IGnssReceiver receiver)
		{
			// An empty field splits into a single empty string, so one command holding only the
			// leading comma is still sent.
			var subscriptionCodes = _upgradeSubscriptionKeyParameter.Value.Trim().Split(':');
			var hemisphereReceiver = (HemisphereReceiver)receiver;

			// This is read before any code is sent. The activation event below then fires whenever
			// the subscription was inactive at the start of this save.
			var wasAtlasSubscriptionNotActive = !hemisphereReceiver.ActiveSubscription.IsAtlasSubscriptionActive;

			foreach (var subscriptionCode in subscriptionCodes)
			{
				var presentSubscriptionCode = HemisphereCommands.JkCommand("," + subscriptionCode, "$> Subscription Accepted\r\n");
				hemisphereReceiver.SendCommand(presentSubscriptionCode, true);
			}

			hemisphereReceiver.ForceActiveSubscriptionRefresh = true;

			UpdateSubscriptionRelatedConfiguration(hemisphereReceiver, (int)HemisphereConfigurations.Subscription);

			receiver.GetConfiguration((int)HemisphereConfigurations.SubscriptionsAvailable).RaiseTriggerRefresh();

			if (wasAtlasSubscriptionNotActive)
			{
				hemisphereReceiver.SendJascD1CommandActivationEvent();
			}
		}

		/// <summary>
		/// Saves another configuration by id and then triggers its refresh. For the subscription
		/// view, Save only re-arms its forced re-query, so the refresh that follows asks the
		/// receiver again.
		/// </summary>
		private void UpdateSubscriptionRelatedConfiguration(HemisphereReceiver hemisphereReceiver, int configurationId)
		{
			var configuration = hemisphereReceiver.GetConfiguration(configurationId);
			configuration.Save(hemisphereReceiver);
			configuration.RaiseTriggerRefresh();
		}
	}
}
