namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// Describes whether the image went through extra, possibly privately customized processing.
    /// </summary>
    public enum ExifCustomRendered : ushort
    {
        /// <summary>
        /// Normal is 0 and Custom is 1, by implicit numbering.
        /// </summary>
        Normal,
        Custom
    }
}
