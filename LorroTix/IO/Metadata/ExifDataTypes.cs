namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// TIFF field types of an IFD entry.
    /// </summary>
    public enum ExifDataTypes : ushort
    {
        UnsignedByte = 1,
        ASCIIStrings = 2,
        UnsignedShort = 3,
        UnsignedLong = 4,
        UnsignedRational = 5,
        SignedByte = 6,
        Undefined = 7,
        SignedShort = 8,
        SignedLong = 9,
        SignedRational = 10,
        SingleFloat = 11,
        DoubleFloat = 12
    }
}
