namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// Describes the tag value of the ResolutionUnit property.
    /// </summary>
    public enum ExifResolutionUnit : ushort
    {
        /// <summary>
        /// Unit of measurement is not known.
        /// </summary>
        Unknown = 0x0,

        /// <summary>
        /// Unit of measurement is the inch.
        /// </summary>
        Inch = 0x2,

        /// <summary>
        /// Unit of measurement is the centimeter.
        /// </summary>
        Cm = 0x3,

        /// <summary>
        /// Resolution specified in dots per inch.
        /// </summary>
        Dpi = 0x48
    }
}
