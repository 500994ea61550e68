namespace GARRINIX.Ntrip
{
    /// <summary>
    /// Authentication a mount point asks for (sourcetable field: N, B or D).
    /// </summary>
    public enum NTripAuthenticationType
    {
        None = 0,
        Basic,
        Digest
    }
}
