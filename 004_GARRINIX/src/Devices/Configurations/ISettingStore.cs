/*
 * Key-value setting store that saves strings or objects and reads back text or typed values.
 */
namespace GARRINIX.Devices.Configurations
{
    public interface ISettingStore
    {
        void Save(string setting, string value);

        void Save(string setting, object value);

        string Get(string setting);

        T Get<T>(string setting);
    }
}
