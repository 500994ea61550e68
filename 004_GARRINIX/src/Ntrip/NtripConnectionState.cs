namespace GARRINIX.Ntrip
{
    /// <summary>
    /// Whether the NTRIP stream to the caster is open.
    /// </summary>
    public enum NtripConnectionState
    {
        Disconnected = 0,
        Connected
    }
}
