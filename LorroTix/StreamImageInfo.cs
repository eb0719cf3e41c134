using System;
using System.IO;

namespace LorroTix
{
    /// <summary>
    /// Wrapper around a stream holding an image.
    /// </summary>
    public class StreamImageInfo : ImageInfo, IDisposable
    {
        private readonly Stream _synchronizedStream;

        /// <summary>
        /// Construct an empty object.
        /// </summary>
        public StreamImageInfo()
        {
        }

        /// <summary>
        /// Construct an empty object with mirroring information.
        /// </summary>
        /// <param name="allowMirroring">Mirroring information.</param>
        public StreamImageInfo(bool allowMirroring)
            : base(allowMirroring)
        {            
        }

        /// <summary>
        /// Construct an object with default mirroring settings.
        /// </summary>
        /// <param name="stream">Stream in which the image is stored.</param>
        public StreamImageInfo(Stream stream)
            : this(stream, false)
        {
        }

        /// <summary>
        /// Construct an object with mirroring information.
        /// </summary>
        /// <param name="stream">Stream in which the image is stored.</param>
        /// <param name="allowMirroring">Mirroring information.</param>
        public StreamImageInfo(Stream stream, bool allowMirroring)
            : base(allowMirroring)
        {
            if(stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            Stream              = stream;
            // The synchronized wrapper shares the underlying stream, including its position, with
            // Stream.
            _synchronizedStream = Stream.Synchronized(stream);
        }

        /// <summary>
        /// Stream in which the image is stored.
        /// </summary>
        public Stream Stream
        {
            get;
            private set;
        }

        /// <summary>
        /// Image data host.
        /// </summary>
        public override object Source
        {
            get
            {
                // The wrapper is null when a parameterless or mirroring-only constructor was used,
                // and then Source returns null.
                if(_synchronizedStream != null)
                {
                    // Every read of Source rewinds to the start, so each consumer reads the whole
                    // image. This needs a seekable stream; setting Position on a non-seekable one
                    // throws NotSupportedException. Readers on different threads still share one
                    // position.
                    _synchronizedStream.Position = 0;
                }
                return _synchronizedStream;
            }
        }

        /// <summary>
        /// Dispose the stream.
        /// </summary>
        public void Dispose()
        {
            // Both the underlying stream and its wrapper are disposed, so the caller's stream is
            // unusable afterwards.
            if(Stream != null)
            {
                Stream.Dispose();
            }
            if(_synchronizedStream != null)
            {
                _synchronizedStream.Dispose();
            }
        }
    }
}
