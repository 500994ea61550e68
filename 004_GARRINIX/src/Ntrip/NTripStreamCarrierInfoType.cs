namespace GARRINIX.Ntrip
{
    /// <summary>
    /// Carrier phase information in a stream (sourcetable field: 0, 1 or 2).
    /// </summary>
    public enum NTripStreamCarrierInfoType
    {
        None = 0,
        L1 = 1,
        L1L2 = 2
    }
}
