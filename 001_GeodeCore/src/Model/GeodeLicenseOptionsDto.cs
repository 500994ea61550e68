/*
 * Holds one licensable part and the outcome of applying its auth code to a receiver's
 * subscription. It has no behaviour and is used as a list inside GeodeConnectTransportWrapper.
 */
using SELVEREN.Common;
using SELVEREN.Common.Logging;
using GARRINIX.Devices.Geode;
using GARRINIX.Devices.Hemisphere;
using Newtonsoft.Json;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace Geode.Core.Model
{
    /// <summary>
    /// Every member is a public settable auto-property, so Newtonsoft.Json can read and write it
    /// with default settings. Price is nullable, so a missing price stays distinct from a price of
    /// zero.
    /// </summary>
    public class GeodeLicenseOptionsDto
    {
        /// <summary>
        /// Auth Key that will be entered into Geode web 
        /// </summary>
        public string AuthCode { get; set; }

        /// <summary>
        /// If the auth code was successfully applied to the Receiver's/Geode's subscription
        /// </summary>
        public bool AuthCodeSuccessfullyApplied { get; set; }

        /// <summary>
        /// Hemisphere SKU of the part
        /// </summary>
        public string HemispherePartNumber { get; set; }

        /// <summary>
        /// Description of the part
        /// </summary>
        public string PartDescription { get; set; }

        /// <summary>
        /// SKU of the part
        /// </summary>
        public string PartNumber { get; set; }

        /// <summary>
        /// Price of the part
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// Change in the status of the subscription
        /// </summary>
        public string Status { get; set; }
    }
}
