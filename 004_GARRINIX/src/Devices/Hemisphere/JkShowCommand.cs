/*
 * Sends JK,SHOW, optionally with a suffix, and decodes the reply into permanent activations,
 * temporary subscriptions, an expiry date, downgrade flags and an extra code, with any further
 * fields kept in AllActivationsAndSubscriptions. The hex codes become SubscriptionFeatures and
 * DowngradeFeatures flags; AllActive merges the two subscription codes and may add an implied 10
 * Hz rate. IsAtlasSubscriptionActive, GetMaxUpdateRate and NotifyUserIfNearExpiration all read
 * these decoded values, so they only mean something after OnFieldParsed has run; before that every
 * code is null, decoding to zero flags and DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;

namespace GARRINIX.Devices.Hemisphere
{
    public class JkShowCommand : HemisphereAsciiCommand
    {
        public static string ID = "JK,SHOW";
        public List<string> AllActivationsAndSubscriptions { get; } = new List<string>();
        private StringBuilder _replyBuilder = new StringBuilder();
        /// <summary>
        /// Prefix used by ResponseString, including any suffix given to the constructor.
        /// </summary>
        private readonly string _responseId;

        public JkShowCommand(string fixedResponse = null) : base(ID, $"${ID}\r\n")
        {
            _responseId = ID;
            this.Timeout = TimeSpan.FromSeconds(3);
            if (fixedResponse != null) { this.FixedResponse = fixedResponse; }
        }

        public JkShowCommand(string additionalInfo, string fixedResponse = null) : base($"{ID}{additionalInfo}", $"${ID}{additionalInfo}\r\n")
        {
            _responseId = ID + additionalInfo;
            this.Timeout = TimeSpan.FromSeconds(3);
            if (fixedResponse != null) { this.FixedResponse = fixedResponse; }
        }

        public string SubscriptionsExpirationDateCode { get; private set; }
        public string ActivationsAndSubscriptionsCode { get; private set; }
        public string DowngradeCode { get; private set; }
        public DowngradeFeatures DowngradeFeatures {
            get
            {
                // Parsed as hexadecimal, so "1F" gives 31; null or unparsable text gives 0,
                // meaning no flags.
                int.TryParse(DowngradeCode, System.Globalization.NumberStyles.HexNumber, null, out int code);
                return (DowngradeFeatures)code;
            }
        }
        public string OptCode { get; private set; }
        public string PermanentActivationsCode { get; private set; }
        public SubscriptionFeatures PermanentActivations {
            get
            {
                // Same hex decoding as DowngradeFeatures: "0A" gives 10.
                int.TryParse(PermanentActivationsCode, System.Globalization.NumberStyles.HexNumber, null, out int code);
                return (SubscriptionFeatures)code;
            }
        }

        public string TemporarySubscriptionsCode { get; private set; }
        public SubscriptionFeatures ExpireableSubscriptions
        {
            get
            {
                int.TryParse(TemporarySubscriptionsCode, System.Globalization.NumberStyles.HexNumber, null, out int code);
                return (SubscriptionFeatures)code;
            }
        }

        public SubscriptionFeatures AllActive
        {
            get
            {
                // Permanent and temporary flags are combined with bitwise OR.
                SubscriptionFeatures all = this.PermanentActivations | this.ExpireableSubscriptions;

                // 10 Hz is implied unless a downgrade limits the rate to 1, 5 or 0 Hz or the 20 Hz
                // flag is already present, so an empty downgrade code with no 20 Hz flag always
                // reports TenHertz.
                if((DowngradeFeatures & GARRINIX.Devices.Hemisphere.DowngradeFeatures.OneHertz) == 0
                    && (DowngradeFeatures & GARRINIX.Devices.Hemisphere.DowngradeFeatures.FiveHertz) == 0
                    && (DowngradeFeatures & GARRINIX.Devices.Hemisphere.DowngradeFeatures.ZeroHertz) == 0
                    && (all & SubscriptionFeatures.TwentyHertz) == 0)
                {
                    all |= SubscriptionFeatures.TenHertz;
                }
                return all;
            }
        }

        public bool IsAtlasSubscriptionActive
        {
            get {
                // && binds tighter than ||, so Atlas Basic from either source counts regardless of
                // date, while H10 or H30 count only from the temporary code and only before the
                // expiry date.
                return (AllActive & SubscriptionFeatures.AtlasBasic) != 0
                    || ( (ExpireableSubscriptions & SubscriptionFeatures.AtlasH10) != 0 || (ExpireableSubscriptions & SubscriptionFeatures.AtlasH30) != 0 )
                       && this.SubscriptionsExpirationDate > DateTime.Now;
            }
        }

        public override Dictionary<Port, string> PopulateAlternateAsciiCommands(string commandId, string command)
        {
            throw new NotImplementedException();
        }

        public override string ResponseString
        {
            // Same reassembly as for JK: fields joined by commas after the response id, with the
            // trailing comma dropped.
            get => $@"$>{_responseId},{(_replyBuilder.Length > 0 ? _replyBuilder.ToString().Remove(_replyBuilder.Length - 1) : string.Empty)}";
        }

        public DateTime SubscriptionsExpirationDate
        {
            get
            {
                // An unparsable date gives DateTime.MinValue, which makes the H10 and H30 branch
                // of the Atlas check false and keeps NotifyUserIfNearExpiration silent.
                DateTime.TryParse(this.SubscriptionsExpirationDateCode, out var dateTime);
                return dateTime;
            }
        }

        public SubscriptionFeatures GetFeatureSubscriptions()
        {
            return AllActive;
        }

        protected override bool OnFieldParsed(string fieldData, int fieldIndex, SELVEREN.Common.Logging.ILogger logger)
        {
            // Every field, consumed or not, is echoed into the builder, and the builder is never
            // cleared.
            _replyBuilder.Append(fieldData);
            _replyBuilder.Append(",");

            switch (fieldIndex)
            {
                case 0:
                    PermanentActivationsCode = fieldData;
                    return true;
                case 1:
                    TemporarySubscriptionsCode = fieldData;
                    return true;
                case 2:
                    this.SubscriptionsExpirationDateCode = fieldData;
                    return true;
                case 3:
                    this.DowngradeCode = fieldData;
                    return true;
                case 4:
                    this.OptCode = fieldData;
                    return true;
                default:
                    // Fields from index 5 on list individual activations; the list is cleared when
                    // index 5 arrives so a new reply replaces the old one, but a reply with five
                    // or fewer fields leaves the old list in place. Blank fields are reported as
                    // not consumed.
                    if (fieldIndex == 5) { 
                        AllActivationsAndSubscriptions.Clear();
                    }
                    if (!string.IsNullOrWhiteSpace(fieldData))
                    {
                        AllActivationsAndSubscriptions.Add(fieldData);
                        return true;
                    }
                    return false;
            }
        }

        public ReceiverUpdateRates GetMaxUpdateRate(HemisphereReceiver hemisphereReceiver)
        {
            // An empty or "0" downgrade code means no rate cap: with no expiry code at all the
            // rate is 1 Hz, otherwise 20 Hz if the 20 Hz flag is present and 10 Hz if not.
            if (String.IsNullOrEmpty(this.DowngradeCode) || this.DowngradeCode == "0") {

                if (String.IsNullOrEmpty(this.SubscriptionsExpirationDateCode)) {
                    return ReceiverUpdateRates.One; 
                }

                // Receivers whose engine is DF5r are judged on permanent activations only; others
                // use AllActive, which includes temporary subscriptions and the implied 10 Hz.
                var codes = hemisphereReceiver.InfoCommand.GpsEngine == GpsEngine.DF5r ? this.PermanentActivations : this.GetFeatureSubscriptions();

                if ((codes & SubscriptionFeatures.TwentyHertz) == SubscriptionFeatures.TwentyHertz) { return ReceiverUpdateRates.Twenty; }
                return ReceiverUpdateRates.Ten; 
            }

            // Here the downgrade code is read as a plain decimal number, unlike the hex decoding
            // of DowngradeFeatures; "7" falls to Five, "15" to Ten, "1" to One, and non-numeric
            // text also to One.
            if (Int32.TryParse(this.DowngradeCode, out var updateRate)) {
                if (updateRate >= 20) { return ReceiverUpdateRates.Twenty; }
                if (updateRate >= 10) { return ReceiverUpdateRates.Ten; }
                if (updateRate >= 5) { return ReceiverUpdateRates.Five; }
                if (updateRate >= 2) { return ReceiverUpdateRates.Two; }
                return ReceiverUpdateRates.One;
            }
            
            return ReceiverUpdateRates.One;
        }
        
        /// <summary>
        /// Warns through NotificationHelper's handlers when the expiry date is close; range.Days
        /// truncates toward zero, so 9 days 10 hours ahead counts as 9 and shows "Next Week".
        /// </summary>
        public void NotifyUserIfNearExpiration() {
            var expireDate = SubscriptionsExpirationDate;
            var range = expireDate - DateTime.Now;
            var span = range.Days;
            // Expiries one to five whole days past go to SendUser as an expired warning and stop
            // there; a date less than a day past truncates to 0 and instead falls into the 0 to 5
            // day toast.
            if (span < 0 && span > -6)
            {
                // The ?. call skips the notification when no handler is attached.
                NotificationHelper.SendUser?.Invoke(this, new NotificationArgs(
                    "An previously active subscription expired on " + expireDate.ToString("d", CultureInfo.CurrentCulture) + ". Please check the \"Receiver Configuration > Manage Subscriptions\" page for more information.",
                    "Subscription Expired",
                    Severity.Warning));
                return;
            }
            // Remaining spans pick a toast title: 0 to 5 days shows the count, 6 to 12 next week,
            // 13 to 23 two weeks, 24 to 31 next month; anything else, including the huge negative
            // span of an unparsed MinValue date, sends nothing.
            switch (span) {
                case var _ when span >= 0 && span <= 5:
                    NotificationHelper.SendToast?.Invoke(this, new NotificationArgs(
                        "An active subscription will expire on " + expireDate.ToString("d", CultureInfo.CurrentCulture), 
                        $"Atlas Expires in {range.Days} days", 
                        Severity.Warning));
                    break;
                case var _ when span > 5 && span <= 12:
                    NotificationHelper.SendToast?.Invoke(this, new NotificationArgs(
                        "An active subscription will expire on " + expireDate.ToString("d", CultureInfo.CurrentCulture), 
                        "Atlas Expires Next Week", 
                        Severity.Warning));
                    break;
                case var _ when span > 12 && span <= 23:
                    NotificationHelper.SendToast?.Invoke(this, new NotificationArgs(
                        "An active subscription will expire on " + expireDate.ToString("d", CultureInfo.CurrentCulture), 
                        "Atlas Expires in 2 Weeks", 
                        Severity.Warning));
                    break;
                case var _ when span > 23 && span < 32:
                    NotificationHelper.SendToast?.Invoke(this, new NotificationArgs(
                        "An active subscription will expire on " + expireDate.ToString("d", CultureInfo.CurrentCulture), 
                        "Atlas Expires Next Month", 
                        Severity.Warning));
                    break;
                default:
                    break;
            }
        }
        
    }

}
