namespace LorroTix.IO.Metadata
{
    /// <summary>
    /// Describes the scene type.
    /// </summary>
    public enum ExifSceneCaptureType : ushort
    {
        /// <summary>
        /// Standard scene.
        /// </summary>
        Standard,

        /// <summary>
        /// Landscape scene.
        /// </summary>
        Landscape,

        /// <summary>
        /// Portrait scene.
        /// </summary>
        Portrait,

        /// <summary>
        /// Night scene.
        /// </summary>
        Night
    }
}
