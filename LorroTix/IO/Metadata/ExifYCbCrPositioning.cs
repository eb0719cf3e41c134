namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// Type of YCbCr positioning.
    /// </summary>
    public enum ExifYCbCrPositioning : ushort
    {
        /// <summary>
        /// Centered YCbCr positioning.
        /// </summary>
        Centered = 1,

        /// <summary>
        /// Cosited YCbCr positioning.
        /// </summary>
        CoSited
    }
}
