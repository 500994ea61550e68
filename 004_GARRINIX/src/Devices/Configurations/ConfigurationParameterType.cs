/*
 * Kinds of configuration entries, from text and numeric inputs to buttons, firmware updates and
 * progress displays.
 */
namespace GARRINIX.Devices.Configurations
{
    public enum ConfigurationParameterType
    {
        StringEntry = 0,
        PickList,
        CheckBox,
        NumericEntry,
        DecimalEntry,
        Button,
        FirmwareUpdate,
        DisplayText,
        Separator,
        Progress
    }
}
