using GARRINIX.Devices.Hemisphere;

namespace Geode.Core.ViewModel
{
    /// <summary>
    /// Container class for providing display information for listed <see cref="Port"/>.
    /// </summary>
    public class PortContainer
    {
        public PortContainer(Port port, Port connected)
        {
            Port = port;
            Connected = connected;
        }

        /// <summary>
        /// The <see cref="Port"/> the receiver is connected on.
        /// </summary>
        public Port Connected { get; set; }

        /// <summary>
        /// The <see cref="Port"/> this configuration is representing.
        /// </summary>
        public Port Port { get; set; }

        public override bool Equals(object other)
        {
            if (!(other is PortContainer otherCast))
            {
                return false;
            }

            // Equal only when both ports match; GetHashCode is not overridden, so hash-based
            // collections will not honour this equality.
            return Port == otherCast?.Port && Connected == otherCast?.Connected;
        }
    }
}
