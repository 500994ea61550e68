/*
 * Lets a configuration save its values to a setting store and reload them.
 */
namespace GARRINIX.Devices.Configurations
{
    public interface IPersistableConfiguration
    {
        void OnPersistData(ISettingStore settingStorage);

        void OnRefresh(ISettingStore settingStore);
    }
}
