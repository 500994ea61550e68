/*
 * Receives the connected device behind an item in a device list.
 */
using Geode.Core.Model;

namespace Geode.Droid
{
    public interface IDeviceListInterface
    {
        void OnDeviceListInteraction(IConnectedDevice deviceItem);
    }
}
