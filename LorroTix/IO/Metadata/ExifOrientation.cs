namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// Describes the tag value of the Orientation tag.
    /// </summary>
    public enum ExifOrientation : ushort
    {
        /// <summary>
        /// Normal horizontal orientation of the image.
        /// </summary>
        Horizontal = 0x1,

        /// <summary>
        /// Normal orientation vertically. In other words, the top pixel row of the image is actually the left column of the image.
        /// </summary>
        Vertical,

        /// <summary>
        /// Rotate the image 180 degrees.
        /// </summary>
        Rotate180,

        /// <summary>
        /// Mirror the image vertically.
        /// </summary>
        MirrorVertical,

        /// <summary>
        /// Mirror the image horizontally and rotate it 270 degrees.
        /// </summary>
        MirrorHorizontalRotate270,

        /// <summary>
        /// Rotate the image 90 degrees.
        /// </summary>
        Rotate90,

        /// <summary>
        /// Mirror the image horizontally and roatet it 90 degrees.
        /// </summary>
        MirorHorizontalRotate90,

        /// <summary>
        /// Rotate the image 270 degrees.
        /// </summary>
        Rotate270
    }
}
