/*
 * Port helpers for Hemisphere configuration: naming a port relative to the connected one,
 * filtering JSHOW replies by port, and a list of all Port values built once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARRINIX.Devices.Hemisphere
{
    public static class PortEnumExtensions
    {
        /// <summary>
        /// For example, PORTA with connected port PORTB yields OTHER. With no connected port, the
        /// same port, or PORTU on either side, the port's own name is returned.
        /// </summary>
        public static string GetOtherPortString(this Port port, Port? connectedPort)
        {
            // PortU is the only one not effected by a changing connected port
            if (connectedPort != null && port != connectedPort && !(connectedPort == Port.PORTU || port == Port.PORTU))
            {
                return "OTHER";
            }

            return port.ToString();
        }

        /// <summary>
        /// When configuring the connected port, a reply with at most two fields counts as its own.
        /// Otherwise the third field must equal selectedPort.
        /// </summary>
        public static bool IsJshowDataFromSelectedPort(this HemisphereReceiver hemisphere, JshowResponse reply, string selectedPort)
        {
            return hemisphere.IsConfiguringConnectedPort
                ? reply.Data.Count <= 2
                : reply.Data.Count > 2 && reply.Data[2] == selectedPort;
        }

        public static List<Port> PortList = ((Port[])Enum.GetValues(typeof(Port))).ToList();
    }
}
