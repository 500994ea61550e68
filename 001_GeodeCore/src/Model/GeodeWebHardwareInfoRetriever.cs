/*
 * Fetches hardware information for a GPS serial number from the hardware web service and
 * deserializes it into a GeodeHardwareInfoModel. Two HttpClient instances are created once and
 * reused, one for the developer endpoint and one for production, and Dispose releases both. In
 * developer mode the dev endpoint is tried first, and any failure is logged before production is
 * queried. Otherwise only production is used. Any failure in a single query surfaces as an
 * HttpRequestException that holds the original exception as its inner exception.
 */
using SELVEREN.Common;
using SELVEREN.Common.Logging;
using GARRINIX.Devices;
using GARRINIX.Devices.Geode;
using GARRINIX.Devices.Hemisphere;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace Geode.Core.Model
{
    public class GeodeWebHardwareInfoRetriever : IGeodeHardwareInfoRetriever, IDisposable
    {
        private readonly HttpClient _devHttpClient;
        private readonly ILogger _logger;
        private readonly HttpClient _prodHttpClient;
        private readonly AppSettings _settings;

        public GeodeWebHardwareInfoRetriever(ILogger logger, AppSettings settings)
        {
            _logger = logger;
            _settings = settings;
            _devHttpClient = new HttpClient(
                new HttpClientHandler()
                {
                    SslProtocols = SslProtocols.None,
                    ClientCertificateOptions = ClientCertificateOption.Manual,
                    ServerCertificateCustomValidationCallback = ((message, cert, chain, sslPolicyErrors) =>
                        {
                            return true;
                        })
                });

            // The production client is limited to TLS 1.2 and keeps the default certificate
            // validation.
            _prodHttpClient = new HttpClient(
                new HttpClientHandler()
                {
                    SslProtocols = SslProtocols.Tls12
                });
        }

        public void Dispose()
        {
            _devHttpClient.Dispose();
            _prodHttpClient.Dispose();
        }

        public async Task<GeodeHardwareInfoModel> GetGeodeHardwareInfo(string gpsSerialNumber)
        {
            if (_settings.IsDeveloperMode)
            {
                try
                {
                    return await GetGeodeHardwareInfo(
                        gpsSerialNumber,
                        "https://hardware-dev.example/",
                        _devHttpClient);
                }
                catch (Exception e)
                {
                    _logger.Warn("Failed to query Geode hardware info from dev Url", e);
                }
            }

            // Reached outside developer mode and after a failed dev query. An exception from this
            // call goes to the caller.
            return await GetGeodeHardwareInfo(gpsSerialNumber, "https://hardware.example/", _prodHttpClient);
        }

        private async Task<GeodeHardwareInfoModel> GetGeodeHardwareInfo(string gpsSerialNumber, string baseUrl, HttpClient client)
        {
            try
            {
                // The serial number is placed directly after esn=, e.g. 12345 ends the request
                // with GetByEsn?esn=12345.
                var url = $"{baseUrl}api/GeodeHardwareInfo/GetByEsn?esn={gpsSerialNumber}";
                var response = await client.GetAsync(url);
                // Turns a non-success status into an exception, so the outer catch wraps it like
                // any other failure.
                response.EnsureSuccessStatusCode();
                var responseContent = await response.Content.ReadAsStringAsync();

                try
                {
                    // A body of just null deserializes to a null result without throwing.
                    var result = JsonConvert.DeserializeObject<GeodeHardwareInfoModel>(responseContent);
                    return result;
                }
                catch (Exception e)
                {
                    _logger.Warn($"Failed to deserialize GeodeHardwareInfo from: {responseContent}", e);
                    // Rethrows after logging the raw body. The outer catch then wraps it, so
                    // callers always get an HttpRequestException.
                    throw;
                }
            }
            catch (Exception e)
            {
                throw new HttpRequestException($"Failed to get Geode hardware information. Please check your network connection and ensure your application is up to date.", e);
            }
        }
    }
}
