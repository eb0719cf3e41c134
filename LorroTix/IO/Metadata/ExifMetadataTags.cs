namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// Exif specific tags.
    /// </summary>
    public static class ExifMetadataTags
    {
        /// <summary>
        /// Category name of Exif property collection.
        /// </summary>
        public const string CategoryName = "Exif";
    }
}
