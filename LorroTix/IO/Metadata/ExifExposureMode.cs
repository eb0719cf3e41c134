namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// Describes the exposure mode over which the data in the image are calibrated.
    /// </summary>
    public enum ExifExposureMode : ushort
    {
        /// <summary>
        /// Automatic exposure calibration.
        /// </summary>
        Auto = 0x0,

        /// <summary>
        /// Manual exposure calibration.
        /// </summary>
        Manual = 0x1,

        /// <summary>
        /// Auto bracket. The camera automatically changes exposures and photographs each exposure.
        /// </summary>
        AutoBracket = 0x2
    }
}
