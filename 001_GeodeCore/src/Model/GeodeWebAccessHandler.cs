/*
 * Prepares for calls to the hardware web service by hooking a process-wide certificate validation
 * callback for its lifetime, and gathers receiver state to send with those calls. The constructor
 * adds the callback to ServicePointManager and, outside developer mode, sets TLS 1.2 for the whole
 * process. Dispose removes the callback, so every instance must be disposed or its callback stays
 * registered. GatherGeodeStats reads subscription data, waits briefly for a serial number, and
 * fills in a missing geode serial number from the device.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Devices.Geode;
using GARRINIX.Devices.Hemisphere;
using Newtonsoft.Json;

namespace Geode.Core.Model
{
    public class GeodeWebAccessHandler : IDisposable
    {
        private readonly ILogger _logger;
        private readonly AppSettings _settings;
        
        public GeodeWebAccessHandler(AppSettings settings, ILogger logger)
        {
            _settings = settings;
            _logger = logger;

            // The registration is global to the process and holds a reference to this instance,
            // which is why Dispose must remove it.
            ServicePointManager.ServerCertificateValidationCallback += OnServerCertificateValidationCallback;

            if (!_settings.IsDeveloperMode)
            {
                // Assigning replaces the protocol set for every later connection in the process,
                // not only those made by this handler.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
        }

        public void Dispose()
        {
            ServicePointManager.ServerCertificateValidationCallback -= OnServerCertificateValidationCallback;
        }

        /// <summary>
        /// Method that gathers a few small pieces of info about the receiver's current state which will be packaged to include in the Geode Web request
        /// </summary>
        /// <param name="receiver"></param>
        /// <param name="device"></param>
        /// <returns>A Tuple with ReceiverSerialNumber, GeodeSerialNumber, ActiveFeatures, and SubscriptionExpirationDate (in that order)</returns>
        public async Task<(string esn, int geodeEsn, int activeFeatures, string expirationDate)> GatherGeodeStats(HemisphereReceiver receiver, IConnectedDevice device)
        {
            // Formatted month-day-year with two-digit month and day.
            var expirationDate = receiver.ActiveSubscription.SubscriptionsExpirationDate.ToString("MM-dd-yyyy");
            var activeFeatures = (int)(receiver.ActiveSubscription.AllActive);
            string esn = null;
            // Reads the serial number, and if it is not there yet, tries once more after 750 ms.
            // It can still be null in the returned tuple.
            await Task.Run(async () =>
            {
                esn = receiver.ReceiverInfo?.SerialNumber;
                if (esn == null)
                {
                    await Task.Delay(750);
                    esn = receiver.ReceiverInfo?.SerialNumber;
                }
            });

            if (receiver.GeodeSerialNumber == 0)
            {
                // Removes the word Geode from the device name, e.g. "Geode 1234" gives 1234. If
                // that is not an integer, the device address is tried. If both fail, TryParse
                // leaves 0. The value is written back, so later calls skip this step.
                var esnText = device.DeviceName.Replace("Geode", "").Trim();
                if (!int.TryParse(esnText, out var geodeEsn))
                {
                    int.TryParse(device.Address, out geodeEsn);
                }

                receiver.GeodeSerialNumber = geodeEsn;
            }

            return (esn, receiver.GeodeSerialNumber, activeFeatures, expirationDate);
        }

        public bool OnServerCertificateValidationCallback(Object httpWebRequestObject, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (httpWebRequestObject is HttpWebRequest webRequest)
            {
                // A request to the host expected for the current mode is accepted at once. In
                // developer mode SSL policy errors are not checked for that host.
                if (webRequest.RequestUri.AbsoluteUri.StartsWith(_settings.IsDeveloperMode ? "https://hardware-dev.example/" : "https://hardware.example/")
                    && (_settings.IsDeveloperMode || errors == SslPolicyErrors.None))
                {
                    return true;
                }
            }

            // Any other connection needs no policy errors and a certificate subject containing the
            // expected domain suffix, compared in lower case. A null certificate gives false.
            var result = errors == SslPolicyErrors.None && (certificate?.Subject.ToLower().Contains(".example") ?? false);
            
            if(!result)
            {
                _logger.Error(
                    $@"{nameof(OnServerCertificateValidationCallback)} method returned false, there may be an issue with the certificate. Subject: {certificate?.Subject}, SslPolicyError: {errors}");
            }

            return result;
        }

    }
}
