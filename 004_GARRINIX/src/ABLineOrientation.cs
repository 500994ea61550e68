namespace GARRINIX
{
    /// <summary>
    /// Lists the possible orientations and directions of an A-B AutoTrack line.
    /// </summary>
    public enum ABLineOrientation
    {
        /// <summary>
        /// Corresponds to A-B Line "E->A" in FarmWorks Cab.  Added in version 2.2.2008
        /// </summary>
        BottomLeftToTopLeft = 0,
        /// <summary>
        /// Corresponds to A-B Line "E->C" in FarmWorks Cab.  Added in version 2.2.2008
        /// </summary>
        BottomLeftToBottomRight = 1,
        /// <summary>
        /// Corresponds to A-B Line "A->E" in FarmWorks Cab.  Added in version 2.2.2008
        /// </summary>
        TopLeftToBottomLeft = 2,
        /// <summary>
        /// Corresponds to A-B Line "A->B" in FarmWorks Cab.  Added in version 2.2.2008
        /// </summary>
        TopLeftToTopRight = 3,
        /// <summary>
        /// Corresponds to A-B Line "B->A" in FarmWorks Cab.  Added in version 2.2.2008
        /// </summary>
        TopRightToTopLeft = 4,
        /// <summary>
        /// Corresponds to A-B Line "B->D" in FarmWorks Cab.  Added in version 2.2.2008
        /// </summary>
        TopRightToBottomRight = 5,
        /// <summary>
        /// Corresponds to A-B Line "D->B" in FarmWorks Cab.  Added in version 2.2.2008
        /// </summary>
        BottomRightToTopRight = 6,
        /// <summary>
        /// Corresponds to A-B Line "D->C" in FarmWorks Cab.  Added in version 2.2.2008
        /// </summary>
        BottomRightToBottomLeft = 7
    }
}
