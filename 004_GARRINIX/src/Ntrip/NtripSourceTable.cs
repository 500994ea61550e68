/*
 * Obtains and parses the NTRIP source table that lists a caster's streams, casters and networks.
 * Fetch first checks a static cache keyed by "a.b.c.d:port". Otherwise it sends a source table
 * request over a raw socket from the given provider. If that yields no text, it falls back to a
 * plain HTTP GET. When the reply contains the SOURCETABLE header, Fetch keeps reading until
 * ENDSOURCETABLE appears. FromString then sorts the "STR", "CAS" and "NET" lines into the three
 * arrays, and the result is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using SELVEREN.Common.Core.IO;
using SELVEREN.Common.Logging;
using GARRINIX.Properties;

namespace GARRINIX.Ntrip
{
    public class NtripSourceTable
    {
        private const int RecieveBufferSize = 16384;
        private const string SourceTableReplyHeader = "SOURCETABLE";
        public NtripStreamDescriptor[] Streams { get; set; }
        public NtripCasterDescriptor[] Casters { get; set; }
        public NtripNetworkDescriptor[] Networks { get; set; }

        /// <summary>
        /// The data must contain at least one non-empty line, since lines[0] is read without a
        /// check.
        /// </summary>
        public static NtripSourceTable FromString(string data, ILogger logger)
        {
            logger.InfoFormatted("Received NTRIP source table:\n{0}", data);
            List<NtripStreamDescriptor> streams = new List<NtripStreamDescriptor>();
            List<NtripCasterDescriptor> casters = new List<NtripCasterDescriptor>();
            List<NtripNetworkDescriptor> networks = new List<NtripNetworkDescriptor>();

            // Index 1 assumes the first line is the "SOURCETABLE ..." status line. It is reset to
            // 0 below when that header is absent, so the first line is not skipped.
            int stringIndex = 1;
            var lines = data.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            if(!lines[0].StartsWith(SourceTableReplyHeader))
            {
                logger.Info("The Source Table was missing the header");
                stringIndex = 0;
            }

            // Skips any leading lines, such as HTTP headers, up to the first STR, CAS or NET
            // record.
            while (stringIndex < lines.Length)
            {
                if(lines[stringIndex].StartsWith("STR") || lines[stringIndex].StartsWith("CAS") || lines[stringIndex].StartsWith("NET"))
                {
                    break;
                }
                else
                {
                    stringIndex++;
                }
            }

            while (stringIndex < lines.Length)
            {
                try
                {
                    // Lines with any other prefix, for example "ENDSOURCETABLE", fall through the
                    // switch and are ignored. A line shorter than three characters makes Substring
                    // throw ArgumentOutOfRangeException, which the filter catches as an
                    // ArgumentException.
                    switch (lines[stringIndex].Substring(0, 3))
                    {
                        case "STR":
                            streams.Add(NtripStreamDescriptor.FromString(lines[stringIndex]));
                            break;
                        case "CAS":
                            casters.Add(NtripCasterDescriptor.FromString(lines[stringIndex]));
                            break;
                        case "NET":
                            networks.Add(NtripNetworkDescriptor.FromString(lines[stringIndex]));
                            break;
                    }
                }
                catch (Exception ex) when (ex is IndexOutOfRangeException || ex is ArgumentException)
                {
                    logger.WarnFormatted("Failed to parse line {0} with data {1}\n{2}", stringIndex, lines[stringIndex], ex);
                }

                stringIndex++;
            }


            // Create source table
            return new NtripSourceTable()
            {
                Casters = casters.ToArray(),
                Networks = networks.ToArray(),
                Streams = streams.ToArray()
            };
        }

        /// <summary>
        /// Static and shared by every caller; entries are only added or overwritten, never removed.
        /// </summary>
        private static readonly Dictionary<string, NtripSourceTable> SourceTableCache = new Dictionary<string, NtripSourceTable>();
        /// <summary>
        /// Passing skipCache true forces a new download, and its result replaces the cached entry.
        /// </summary>
        public static async Task<NtripSourceTable> Fetch(byte[] hostAddress, int port, ISocketProvider socketProvider, ILogger logger, bool skipCache = false)
        {
            string key = GetKey(hostAddress, port);
            logger.InfoFormatted("Fetching source table from {0}", key);
            if(!skipCache && SourceTableCache.ContainsKey(key))
            {
                return SourceTableCache[key];
            }

            // Create request to cast to request source table
            byte[] req = NtripUtil.CreateRequest(null, key);

            string response = null;
            byte[] buffer = null;

            // Try NTRIP Protocol first
            var socket = socketProvider.CreateStream();
            Exception ntripException = null;
            try
            {
                // Attempt to fetch source table
                socket.Connect(hostAddress, port);
                socket.Send(req);
                buffer = new byte[RecieveBufferSize];
                int recieved;
                // Only one receive of up to 16384 bytes happens here, with a 10 s timeout. A
                // larger table is completed by the loop further down.
                socket.ReceiveTimeout = 10000;
                recieved = await socket.ReceiveAsync(buffer);
                response = Encoding.UTF8.GetString(buffer, 0, recieved);
            }
            catch (Exception e)
            {
                // The socket failure is kept, not thrown yet, so that the HTTP fallback below can
                // still be tried.
                ntripException = e;
                if (socket.Connected)
                {
                    // Shutdown already connected soecket
                    socket.Shutdown();
                }
            }

            // A socket failure and an empty or whitespace reply both lead to the HTTP attempt.
            if (string.IsNullOrWhiteSpace(response))
            {
                // Neither socket or ntrip produced a response
                // Attempt to get response using HTTP legacy protocol

                IPAddress ipAddress = new IPAddress(hostAddress);
                HttpClient hc = new HttpClient();
                var uriString = $@"http://{ipAddress}:{port}";
                try
                {
                    HttpResponseMessage responseMessage = await hc.GetAsync(uriString);
                    responseMessage.EnsureSuccessStatusCode();
                    response = await responseMessage.Content.ReadAsStringAsync();
                }
                catch (Exception e)
                {
                    // Throw original exception as the test socket is still the primary ntrip method
                    if (ntripException != null)
                    {
                        // When both methods fail, the socket error takes precedence over the HTTP
                        // one.
                        throw ntripException;
                    }
                    throw e;
                }
            }

            var responseBuilder = new System.Text.StringBuilder();
            responseBuilder.Append(response);

            if (response.Contains(SourceTableReplyHeader))
            {
                // Keep receiving until end of source table is detected
                while (!response.Contains("ENDSOURCETABLE") && buffer != null)
                {
                    logger.Debug($@"Still awaiting the end of the source table. Current received: {responseBuilder.Length}");

                    int received;
                    // Follow-up reads use a shorter 1 s timeout. A zero-byte read ends the loop,
                    // and whatever was gathered so far is still parsed.
                    socket.ReceiveTimeout = 1000;
                    received = await socket.ReceiveAsync(buffer);
                    if(received == 0) {
                        logger.WarnFormatted("Failed to find end source table in response {0}", response);
                        // We didn't find the end of the table, stop trying to receive
                        break;
                    }

                    response = Encoding.UTF8.GetString(buffer, 0, received);
                    responseBuilder.Append(response);
                }
            }
            
            // Extract source table
            var sourceTable = NtripSourceTable.FromString(responseBuilder.ToString(), logger);

            // Reached on a cache miss or when skipCache was set, so an existing entry is replaced
            // rather than added twice.
            if(SourceTableCache.ContainsKey(key))
            {
                SourceTableCache[key] = sourceTable;
            }
            else
            {
                SourceTableCache.Add(key, sourceTable);
            }

            return sourceTable;
        }

        public static string GetKey(byte[] hostAddress, int port)
        {
            return $"{hostAddress[0]}.{hostAddress[1]}.{hostAddress[2]}.{hostAddress[3]}:{port}";
        }
    }
}
