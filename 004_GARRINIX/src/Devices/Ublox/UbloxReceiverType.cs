namespace GARRINIX.Devices.Ublox
{
    /// <summary>
    /// Module type read from the MON-VER extension data.
    /// </summary>
    public enum UbloxReceiverType
    {
        Unknown = 0,
        M8N,
        M8T
    }
}
