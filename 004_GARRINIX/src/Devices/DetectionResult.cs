/*
 * Outcomes of probing a data provider for a receiver type.
 */
namespace GARRINIX.Devices
{
    public enum DetectionResult
    {
        Timeout = 0,
        ReceiverReplyFailed = 1,
        ErrorOut = 2,
        Success = 3,
        NoData = 4
    }
}
