namespace GARRINIX
{
    /// <summary>
    /// A collection of strings used throughout the application.  Typically these constants represent printable, readable characters visible to users.
    /// </summary>
    public static class StringConstants
    {
        /// <summary>
        /// explicit representation of a carriage return and a line feed
        /// </summary>
        public const string CrLf = "\r\n";

		/// <summary>
		/// Fixed reply matched by Hemisphere commands, including the trailing CR LF.
		/// </summary>
		public const string HemisphereFixedResponse = "$>\r\n";

        /// <summary>
        /// An explicit string representation of a roman ASCII comma
        /// </summary>
        /// <remarks>
        /// This comma is defined as a string and not a char to negate char->string conversions.
        /// </remarks>
        public const string Comma = ",";
    }
}
