/*
 * Parses one "NET" line of an NTRIP source table into a network descriptor with identifier,
 * operator, authentication, fee, web addresses and a trailing Misc field.
 */
using System;

namespace GARRINIX.Ntrip
{
    public class NtripNetworkDescriptor
    {
        public string Identifier { get; set; }
        public string Operator { get; set; }
        public NTripAuthenticationType Authentication { get; set; }
        public bool Fee { get; set; }
        public string WebNet { get; set; }
        public string WebStr { get; set; }
        public string WebReg { get; set; }
        public string Misc { get; set; }

        public static NtripNetworkDescriptor FromString(string descriptor)
        {
            string[] parts = descriptor.Split(';');
            // The comparison ignores case, so "net;..." is accepted as well.
            if (parts[0].ToUpper() != "NET")
                throw new ArgumentException(Properties.Resources.NtripCasterInvalid);

            // At least eight ';'-separated parts are required. A shorter line throws
            // IndexOutOfRangeException here, and NtripSourceTable.FromString catches and logs it.
            // Misc is the last part only when there are more than eight; for example, with 11
            // parts Misc is parts[10] and parts[8] and parts[9] are dropped.
            return new NtripNetworkDescriptor()
            {
                Identifier = parts[1],
                Operator = parts[2],
                Authentication = NtripUtil.GetAuthenticationTypeFromString(parts[3]),
                Fee = NtripUtil.GetFeeRequiredFromString(parts[4]),
                WebNet = parts[5],
                WebStr = parts[6],
                WebReg = parts[7],
                Misc = parts.Length > 8 ? parts[parts.Length - 1] : null
            };
        }
    }
}
