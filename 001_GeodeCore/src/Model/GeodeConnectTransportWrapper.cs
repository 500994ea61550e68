/*
 * Carries the data for a geode that must reboot after receiving it: the license options to apply,
 * the callback to evaluate once the native client returns, the page to reload, and an identifier
 * that tells apart wrappers sent while one is still awaiting a response.
 */
using System.Collections.Generic;
using GARRINIX.Devices.Geode;
using GARRINIX.Devices.Hemisphere;

namespace Geode.Core.Model
{
    /// <summary>
    /// This class is a wrapper around the transport message for a geode that wants to reboot after receiving its data
    /// </summary>
    public class GeodeConnectTransportWrapper
    {
        /// <summary>
        /// After getting back from the native client, this it the name of the method that should be evaluated
        /// </summary>
        public string CallbackMethodName { get; set; }

        /// <summary>
        /// Each item carries its own AuthCodeSuccessfullyApplied flag, so the outcome is recorded
        /// per option rather than once for the whole message.
        /// </summary>
        public List<GeodeLicenseOptionsDto> GeodeLicenseOptionsDtos { get; set; }

        /// <summary>
        /// Identifier of this specific transport wrapper (some systems will send another while awaiting a response
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Url to refresh the web page to after the native client raeds the file that this object is written to
        /// </summary>
        public string ReloadUrl { get; set; }

    }
}
