/*
 * Builds a settings page of checkboxes for Atlas subscriptions and single receiver features, plus
 * a button that turns the checked items into an activation-request email. Refresh reads the
 * receiver's active subscriptions and stores them. It then shows only the three feature checkbox
 * pairs whose flags remain in the to-purchase mask; the Atlas entries keep their constructed
 * state. The button handler joins the display names of checked boxes with the stored subscriptions
 * and the serial number, and passes the email to the receiver's event. Refresh must run first for
 * the current-subscriptions line to reflect the receiver.
 */
using System.Linq;
using System.Threading.Tasks;
using GARRINIX.Devices.Configurations;

namespace GARRINIX.Devices.Hemisphere
{
    internal class HemisphereAvailableSubscriptionConfiguration : ReceiverConfiguration
    {
        /// <summary>
        /// The feature text and checkbox pairs are kept as fields because Refresh toggles their
        /// visibility. The Atlas parameters are locals since nothing changes them after
        /// construction.
        /// </summary>
        private readonly DisplayTextConfigurationParameter _twentyHertzDisplayText;
        private readonly CheckboxConfigurationParameter _twentyHertzButton;
        private readonly DisplayTextConfigurationParameter _multiFrequencyDisplayText;
        private readonly CheckboxConfigurationParameter _multiFrequencyButton;
        private readonly DisplayTextConfigurationParameter _multiConstellationDisplayText;
        private readonly CheckboxConfigurationParameter _multiConstellationButton;
        private readonly ButtonConfigurationParameter _requestUpgradeButton;

        /// <summary>
        /// Union of expiring and permanent subscriptions from the last Refresh that got past the
        /// configuration check. It feeds both the to-purchase mask and the email's
        /// current-subscriptions line, and holds the enum default until then.
        /// </summary>
        private SubscriptionFeatures _currentlyActiveSubscriptions;

        /// <summary>
        /// While true, Refresh asks the receiver to re-read its subscription info before using
        /// ActiveSubscription; Save sets it.
        /// </summary>
        private bool _forceRefresh = true;

        public HemisphereAvailableSubscriptionConfiguration()
            : base(14)
        {
            this.DisplayName = "Available Activations and Subscriptions";
            this.Description = "Generate an email to request information on the selected activations/subscriptions for this receiver.";

            // Add The Atlas parameters
            string atlasH10Title = SubscriptionFeatures.AtlasH10.ToFriendlyString();
            DisplayTextConfigurationParameter atlasH10DisplayText = new DisplayTextConfigurationParameter(this, atlasH10Title)
            {
                DisplayText = "Description of Atlas H10 features",
            };
            // Checkbox display names double as the text of the request, so an entry reads as the
            // AtlasH10 friendly string followed by " 1 Month Subscription".
            CheckboxConfigurationParameter atlasH10_1Month = new CheckboxConfigurationParameter(this, atlasH10Title + " 1 Month Subscription", false, "ON", "OFF", false);
            CheckboxConfigurationParameter atlasH10_3Month = new CheckboxConfigurationParameter(this, atlasH10Title + " 3 Month Subscription", false, "ON", "OFF", false);
            CheckboxConfigurationParameter atlasH10_4Month = new CheckboxConfigurationParameter(this, atlasH10Title + " 4 Month Subscription", false, "ON", "OFF", false);
            CheckboxConfigurationParameter atlasH10_FullYear = new CheckboxConfigurationParameter(this, atlasH10Title + " Full Year Subscription", false, "ON", "OFF", false);
            Parameters.Add(atlasH10DisplayText);
            Parameters.Add(atlasH10_1Month);
            Parameters.Add(atlasH10_3Month);
            Parameters.Add(atlasH10_4Month);
            Parameters.Add(atlasH10_FullYear);

            string atlasH30 = SubscriptionFeatures.AtlasH30.ToFriendlyString();
            DisplayTextConfigurationParameter atlasH30DisplayText = new DisplayTextConfigurationParameter(this, atlasH30)
            {
                DisplayText = "Description of Atlas H30 features",
            };
            CheckboxConfigurationParameter atlasH30FullYear = new CheckboxConfigurationParameter(this, atlasH30 + " Full Year Subscription", false, "ON", "OFF", false);
            Parameters.Add(atlasH30DisplayText);
            Parameters.Add(atlasH30FullYear);

            var atlasBasic = SubscriptionFeatures.AtlasBasic.ToFriendlyString();
            DisplayTextConfigurationParameter atlasBasicDisplayText = new DisplayTextConfigurationParameter(this, atlasBasic)
            {
                DisplayText = "Description of " + atlasBasic + " features",
            };
            CheckboxConfigurationParameter atlasBasicActivation = new CheckboxConfigurationParameter(this, atlasBasic + " Activation", false, "ON", "OFF", false);
            Parameters.Add(atlasBasicDisplayText);
            Parameters.Add(atlasBasicActivation);

            // Add the individual feature parameters
            string twentyHertzTitle = SubscriptionFeatures.TwentyHertz.ToFriendlyString();
            _twentyHertzDisplayText = new DisplayTextConfigurationParameter(this, twentyHertzTitle)
            {
                DisplayText = "Description of " + twentyHertzTitle + " features",
            };
            _twentyHertzButton = new CheckboxConfigurationParameter(this, twentyHertzTitle + " Activation", false, "ON", "OFF", false);
            Parameters.Add(_twentyHertzDisplayText);
            Parameters.Add(_twentyHertzButton);

            string multiFrequencyTitle = SubscriptionFeatures.MultiFrequency.ToFriendlyString();
            _multiFrequencyDisplayText = new DisplayTextConfigurationParameter(this, multiFrequencyTitle)
            {
                DisplayText = "Description of " + multiFrequencyTitle + " features",
            };
            _multiFrequencyButton = new CheckboxConfigurationParameter(this, multiFrequencyTitle + " Activation", false, "ON", "OFF", false);
            Parameters.Add(_multiFrequencyDisplayText);
            Parameters.Add(_multiFrequencyButton);

            string multiConstellationTitle = SubscriptionFeatures.MultiConstellation.ToFriendlyString();
            _multiConstellationDisplayText = new DisplayTextConfigurationParameter(this, multiConstellationTitle)
            {
                DisplayText = "Description of " + multiConstellationTitle + " features",
            };
            _multiConstellationButton = new CheckboxConfigurationParameter(this, multiConstellationTitle + " Activation", false, "ON", "OFF", false);
            Parameters.Add(_multiConstellationDisplayText);
            Parameters.Add(_multiConstellationButton);

            // The button's action is bound to BeginSubscriptionActivationAction, which receives
            // the receiver when the button is clicked.
            _requestUpgradeButton = new ButtonConfigurationParameter(this,
                                                                     "Generate Activation Request",
                                                                     ButtonConfigurationParameter.New(BeginSubscriptionActivationAction, "Generate Activation Request"));
            Parameters.Add(_requestUpgradeButton);
        }

        private Task BeginSubscriptionActivationAction(IGnssReceiver arg)
        {
            // Collects every checked checkbox in Parameters, filtering only on IsChecked and not
            // on visibility. The query is lazy and only runs inside string.Join below.
            var requestedActivations = this.Parameters.Where(x => x is CheckboxConfigurationParameter parameter && parameter.IsChecked)
                                           .Select(x => x.DisplayName);

            // For any other receiver type nothing is raised, and the action still returns a
            // completed task.
            if (arg is HemisphereReceiver receiver)
            {
                const string message = "Please send more information about activating the following on my Geode:\n\n"
                                       + "{0}\n\n"
                                       + "Additional Info:\n"
                                       + "Receiver Serial Number: {1}\n"
                                       + "Current Activations/Subscriptions: {2}\n\nThank you!\n";

                // With two boxes checked, such as "A Activation" and "B Activation", placeholder
                // {0} becomes "A Activation, B Activation". Placeholder {2} uses the value stored
                // by the latest Refresh.
                var body = string.Format(message,
                                         string.Join(", ", requestedActivations),
                                         receiver.ReceiverInfo.SerialNumber,
                                         _currentlyActiveSubscriptions.ToFriendlyString());

                var args = new GenerateActivationRequestArgs("Activation Request: Geode Receiver #: " + receiver.ReceiverInfo.SerialNumber, body);
                // The email is not sent here; whoever handles the receiver's event gets the
                // subject and body through GenerateActivationRequestArgs.
                receiver.RaiseGenerateActivationRequestClicked(args);
            }


            return Task.CompletedTask;
        }

        /// <summary>
        /// Casts directly, so passing any other receiver type throws InvalidCastException.
        /// </summary>
        public override void Refresh(IGnssReceiver receiver)
        {
            HemisphereReceiver rec = (HemisphereReceiver)receiver;
            // Without a valid active configuration the page is disabled and returns early.
            // Visibility and the stored subscriptions stay as the previous call left them.
            if (rec.GetValidActiveConfiguration(true) == null)
            {
                this.IsEnabled = false;
                return;
            }

            if (_forceRefresh)
                rec.RetrieveJkShowSubscriptionInfo();

            // Combines both subscription kinds, so a feature counts as owned whether it expires or
            // is permanent.
            _currentlyActiveSubscriptions = rec.ActiveSubscription.ExpireableSubscriptions
                                            | rec.ActiveSubscription.PermanentActivations;

            // Get the features that still need to be purchased
            SubscriptionFeatures featuresToPurchase = (SubscriptionFeatures)((14433 & ~(int)_currentlyActiveSubscriptions) | 6144);

            // featuresToPurchase keeps the bits of 14433 not already active, then ORs in the bits
            // of 6144 unconditionally. A flag inside 6144 therefore stays purchasable even when
            // active, and each HasFlag below tests one flag against that result.
            bool purchasing20Hz = featuresToPurchase.HasFlag(SubscriptionFeatures.TwentyHertz);
            _twentyHertzDisplayText.IsVisible = purchasing20Hz;
            _twentyHertzButton.IsVisible = purchasing20Hz;

            var purchasingMultiFrequency = featuresToPurchase.HasFlag(SubscriptionFeatures.MultiFrequency);
            _multiFrequencyDisplayText.IsVisible = purchasingMultiFrequency;
            _multiFrequencyButton.IsVisible = purchasingMultiFrequency;

            var purchasingMultiConstellation = featuresToPurchase.HasFlag(SubscriptionFeatures.MultiConstellation);
            _multiConstellationDisplayText.IsVisible = purchasingMultiConstellation;
            _multiConstellationButton.IsVisible = purchasingMultiConstellation;
        }
        
        /// <summary>
        /// Only marks the page for a re-query on the next Refresh; nothing is written to the
        /// receiver here.
        /// </summary>
        public override void Save(IGnssReceiver receiver)
        {
            _forceRefresh = true;
        }
    }
}
