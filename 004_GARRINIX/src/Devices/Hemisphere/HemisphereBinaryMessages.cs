/*
 * Binary message identifiers, each value equal to its number; Handler is zero.
 */
namespace GARRINIX.Devices.Hemisphere
{
    public enum HemisphereBinaryMessages
    {
        Handler = 0,
        Bin1 = 1,
        Bin35 = 35,
        Bin36 = 36,
        Bin65 = 65,
        Bin66 = 66,
        Bin76 = 76,
        Bin93 = 93,
        Bin94 = 94,
        Bin95 = 95,
        Bin96 = 96
    }
}
