namespace GARRINIX.Positioning
{
    /// <summary>
    /// Fix mode reported in the GSA sentence (mode 2: 1 no fix, 2 2D, 3 3D).
    /// Aliases are other names callers use for the same mode.
    /// </summary>
    public enum FixType
    {
        Unknown = 0,
        NotAvailable = 1,
        NoFix = NotAvailable,
        TwoDimensional = 2,
        Fix2D = TwoDimensional,
        ThreeDimensional = 3,
        Fix3D = ThreeDimensional,

        /// <summary>
        /// No GSA mode; a fix type of its own on the app's status image.
        /// </summary>
        RtkFloat = 4
    }
}
