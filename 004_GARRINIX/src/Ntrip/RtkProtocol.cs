namespace GARRINIX.Ntrip
{
    /// <summary>
    /// How RTK corrections reach the receiver.
    /// </summary>
    public enum RtkProtocol
    {
        Radio = 0
    }
}
