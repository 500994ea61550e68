using GARRINIX.Devices.Configurations;

namespace Geode.Core.Model
{
    /// <summary>
    /// The app's local store: named settings, the app settings and the last receiver used.
    /// </summary>
    public interface IDataStorage : ISettingStore
    {
        AppSettings GetAppSettings();

        void SaveAppSettings(AppSettings appSettings);

        IDeviceInfo GetLastDeviceInfo();

        void SetLastDevice(IDeviceInfo device);
    }
}
