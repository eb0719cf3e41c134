namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// TIFF/Exif tag numbers read by <see cref="ExifReader"/>.
    /// </summary>
    public enum ExifTags : ushort
    {
        Compression = 0x0103,
        Orientation = 0x0112,
        ResolutionUnit = 0x0128,
        DateTime = 0x0132,

        /// <summary>
        /// IFD1: offset of the JPEG thumbnail, relative to the TIFF header.
        /// </summary>
        ThumbOffset = 0x0201,

        /// <summary>
        /// IFD1: byte length of the JPEG thumbnail.
        /// </summary>
        ThumbSize = 0x0202,

        YCbCrPositioning = 0x0213,

        /// <summary>
        /// Offset of the Exif sub-IFD, relative to the TIFF header.
        /// </summary>
        ExifIFD = 0x8769,

        ExposureProgram = 0x8822,

        /// <summary>
        /// Offset of the GPS sub-IFD, relative to the TIFF header.
        /// </summary>
        GPSIFDOffset = 0x8825,

        DateTimeOriginal = 0x9003,
        DateTimeDigitized = 0x9004,
        ComponentsConfiguration = 0x9101,
        MeteringMode = 0x9207,
        Flash = 0x9209,
        ColorSpace = 0xA001,
        SensingMethod = 0xA217,
        CustomRendered = 0xA401,
        ExposureMode = 0xA402,
        WhiteBalance = 0xA403,
        SceneCaptureType = 0xA406
    }
}
