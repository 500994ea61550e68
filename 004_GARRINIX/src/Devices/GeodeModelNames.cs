/*
 * Two receiver model name strings held as constants.
 */
namespace GARRINIX.Devices
{
    public static class GeodeModelNames
    {
        public const string GNS3SModel = "GNS3S";
        public const string GNS3MModel = "GNS3M";
    }
}
