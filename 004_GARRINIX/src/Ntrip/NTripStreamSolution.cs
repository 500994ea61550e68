namespace GARRINIX.Ntrip
{
    /// <summary>
    /// Whether a stream comes from one base or a network (sourcetable field: 0 or 1).
    /// </summary>
    public enum NTripStreamSolution
    {
        SingleBase = 0,
        Network = 1
    }
}
