namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// Type of image sensor used.
    /// </summary>
    public enum ExifSensingMethod : ushort
    {
        /// <summary>
        /// Numbering starts at 1, and the following members continue consecutively up to 8. There
        /// is no member for 0.
        /// </summary>
        MonochromeArea = 1,

        OneChipColorArea,

        TwoChipColorArea,

        ThreeChipColorArea,

        ColorSequentialArea,

        MonochromeLinear,

        Trilinear,

        ColorSequentialLinear
    }
}
