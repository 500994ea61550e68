namespace GARRINIX.Positioning
{
    /// <summary>
    /// Hemisphere indicator of a latitude (N/S) or longitude (E/W) field.
    /// </summary>
    public enum Direction
    {
        Unknown = 0,
        North,
        East,
        South,
        West
    }
}
