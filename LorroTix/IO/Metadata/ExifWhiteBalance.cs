namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// White balance mode.
    /// </summary>
    public enum ExifWhiteBalance : ushort
    {
        /// <summary>
        /// Only 0 and 1 are named, and other raw values cast to unnamed members.
        /// </summary>
        Auto = 0,
        Manual = 1
    }
}
