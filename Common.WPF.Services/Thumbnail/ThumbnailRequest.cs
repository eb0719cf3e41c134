using System;
using System.IO;

namespace Common.WPF.Services.Thumbnail
{
    /// <summary>
    /// A queued extraction of a file's or a stream's picture.
    /// </summary>
    internal class ThumbnailRequest
    {
        public ThumbnailRequest(string path, Guid containerId, ExtractionToken<ThumbnailExtractionResult> token,
            string imageId, string outputPath)
            : this(containerId, token, imageId, outputPath)
        {
            Path = path;
        }

        public ThumbnailRequest(Stream data, Guid containerId, ExtractionToken<ThumbnailExtractionResult> token,
            string imageId, string outputPath)
            : this(containerId, token, imageId, outputPath)
        {
            Data = data;
        }

        private ThumbnailRequest(Guid containerId, ExtractionToken<ThumbnailExtractionResult> token, string imageId,
            string outputPath)
        {
            ContainerId = containerId;
            Token = token;
            ImageId = imageId;
            OutputPath = outputPath;
        }

        public string Path { get; private set; }

        /// <summary>
        /// Null when the picture is read from Path.
        /// </summary>
        public Stream Data { get; private set; }

        public Guid ContainerId { get; private set; }

        public ExtractionToken<ThumbnailExtractionResult> Token { get; private set; }

        public string ImageId { get; private set; }

        public string OutputPath { get; private set; }
    }

    /// <summary>
    /// A thumbnail waiting to be written into its container.
    /// </summary>
    internal class StoreThumbnailRequest : IDisposable
    {
        public StoreThumbnailRequest(string imageId, Guid containerId, byte[] thumbnailData)
        {
            ImageId = imageId;
            ContainerId = containerId;
            ThumbnailData = thumbnailData;
        }

        public string ImageId { get; private set; }

        public Guid ContainerId { get; private set; }

        public byte[] ThumbnailData { get; private set; }

        /// <summary>
        /// The request holds only managed data, which a reader that found it just before its removal
        /// may still use: nothing is released here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
