/*
 * Supplies a Bluetooth data provider, given a timeout, and stops the service.
 */
using System;
using SELVEREN.Common.Android;

namespace Geode.Droid.GeodeService
{
    public interface IGeodeServiceProvider
    {
        IBluetoothDataProvider GetDataProvider(TimeSpan timeout);

        void StopService();
    }
}
