using System;

namespace LorroTix
{
    /// <summary>
    /// Uri of image.
    /// </summary>
    public class UriImageInfo : ImageInfo
    {
        /// <summary>
        /// Construct an empty object.
        /// </summary>
        public UriImageInfo()
        {
        }

        /// <summary>
        /// Construct an empty object with mirroring information.
        /// </summary>
        /// <param name="allowMirroring">Mirroring information.</param>
        public UriImageInfo(bool allowMirroring)
            : base(allowMirroring)
        {
        }

        /// <summary>
        /// Construct an object with default mirroring settings.
        /// </summary>
        /// <param name="uri">Uri of image.</param>
        public UriImageInfo(Uri uri)
            : this(uri, false)
        {
        }

        /// <summary>
        /// Construct an object with mirroring information.
        /// </summary>
        /// <param name="uri">Uri of image.</param>
        /// <param name="allowMirroring">Mirroring information.</param>
        public UriImageInfo(Uri uri, bool allowMirroring)
            : base(allowMirroring)
        {
            if(uri == null)
            {
                throw new ArgumentNullException("uri");
            }
            Uri = uri;
        }

        /// <summary>
        /// Construct an object with default mirroring settings.
        /// </summary>
        /// <param name="uri">Uri of image.</param>
        public UriImageInfo(string uri)
            : this(uri, false)
        {
        }

        /// <summary>
        /// Construct an object with mirroring information.
        /// </summary>
        /// <param name="uri">Uri of image.</param>
        /// <param name="allowMirroring">Mirroring information.</param>
        public UriImageInfo(string uri, bool allowMirroring)
            : base(allowMirroring)
        {
            // Null is checked before parsing so that the exception names "uri".
            if(uri == null)
            {
                throw new ArgumentNullException("uri");
            }
            // new Uri throws UriFormatException for an empty, malformed or relative string.
            Uri = new Uri(uri);
        }

        /// <summary>
        /// Uri of image.
        /// </summary>
        public Uri Uri
        {
            get;
            private set;
        }

        /// <summary>
        /// Image data source.
        /// </summary>
        public override object Source
        {
            get
            {
                // Source is null when a parameterless or mirroring-only constructor was used.
                return Uri;
            }
        }
    }
}
