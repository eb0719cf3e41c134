namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// Exif color space. Summary based on http://www.iptc.org/std/photometadata/documentation/GenericGuidelines/index.htm#!Documents/exifcolorspace.htm
    /// </summary>
    public enum ExifColorSpace : ushort
    {
        /// <summary>
        /// Standard RGB color space.
        /// Web standard color space. If PNG and JPEG images do not have EXIF ColorSpace data, components are in sRGB.
        /// </summary>
        Srgb = 1,

        /// <summary>
        /// Adobe RGB color space.
        /// </summary>
        AdobeRgb = 2,

        /// <summary>
        /// Wide gamut RGB color space. This color space is not defined in the EXIF standard.
        /// </summary>
        WideGamutRgb = 0xFFFD,

        /// <summary>
        /// Defined by ICC profile embedded in the file. This ColorSpace may be reported for uncalibrated or calibrated color data.
        /// </summary>
        IccProfile = 0xFFFE,

        /// <summary>
        /// Uncalibrated. This tag value is used when color space doesn't match any definitions defined in the standard.
        /// </summary>
        Uncalibrated = 0xFFFF
    }
}
