namespace LorroTix
{
    /// <summary>
    /// Contains information of an image used by a control.
    /// </summary>
    public abstract class ImageInfo
    {
        /// <summary>
        /// Each subclass decides the concrete type of the image source.
        /// </summary>
        public abstract object Source { get; }

        /// <summary>
        /// Mirroring is off unless requested.
        /// </summary>
        public ImageInfo()
        {
            AllowMirroring = false;
        }
        public ImageInfo(bool allowMirroring)
        {
            AllowMirroring = allowMirroring;
        }
        public bool AllowMirroring { get; set; }
    }
}
