namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// QuickTime metadata property names.
    /// </summary>
    public static class QuickTimeMetadataTags
    {
        /// <summary>
        /// Category name of QuickTime metadata.
        /// </summary>
        public const string CategoryName = "QuickTime";

        /// <summary>
        /// Name of GPS coordinates property.
        /// </summary>
        public const string GPSCoordinates = "com.apple.quicktime.location.ISO6709";

        /// <summary>
        /// Name of camera identifier property.
        /// </summary>
        public const string CameraIdentifier = "com.apple.quicktime.camera.identifier";

        /// <summary>
        /// Name of creation date property.
        /// </summary>
        public const string CreationDate = "com.apple.quicktime.creationdate";

        /// <summary>
        /// Name of make property.
        /// </summary>
        public const string Make = "com.apple.quicktime.make";

        /// <summary>
        /// Name of software property.
        /// </summary>
        public const string Software = "com.apple.quicktime.software";

        /// <summary>
        /// Name of model property.
        /// </summary>
        public const string Model = "com.apple.quicktime.model";

        /// <summary>
        /// Name of read out time property.
        /// </summary>
        public const string FrameReadOutTime = "com.apple.quicktime.camera.framereadouttimeinmicroseconds";
    }
}
