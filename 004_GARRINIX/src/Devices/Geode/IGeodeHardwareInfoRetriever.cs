using System.Threading.Tasks;

namespace GARRINIX.Devices.Geode
{
    /// <summary>
    /// Looks up what is known about a Geode's hardware from the receiver's electronic serial
    /// number.
    /// </summary>
    public interface IGeodeHardwareInfoRetriever
    {
        /// <summary>
        /// Gets the hardware information for the Geode whose receiver has the given serial number.
        /// </summary>
        /// <param name="esn">The receiver's electronic serial number, as $JI reports it.</param>
        Task<GeodeHardwareInfoModel> GetGeodeHardwareInfo(string esn);
    }
}
