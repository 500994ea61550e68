/*
 * Input kinds a text entry can request. The last five members are aliases sharing earlier values,
 * such as Alphanumeric with Ascii and Digits with NumberPad.
 */
namespace GARRINIX.Devices.Configurations
{
    public enum InputScope
    {
        Default = 0,
        Ascii,
        NumbersAndPunctuation,
        Url,
        NumberPad,
        PhonePad,
        NamePhonePad,
        Email,
        DecimalPad,
        Password,
        AsciiNumPad,
        AlphanumericHalfWidth,
        AlphanumericFullWidth,
        FilterFormat,
        Formatted,
        Alphanumeric = Ascii,
        Digits = NumberPad,
        EmailSmtpAddress = Email,
        NumericPassword = Password,
        TelephoneNumber = PhonePad
    }
}
