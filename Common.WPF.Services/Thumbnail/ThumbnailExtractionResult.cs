using System;
using System.Windows.Media.Imaging;

namespace Common.WPF.Services.Thumbnail
{
    /// <summary>
    /// The outcome of one extraction: the thumbnail and its encoded data, the file it was saved to,
    /// and the error if one happened (the image is then the empty placeholder).
    /// </summary>
    public class ThumbnailExtractionResult
    {
        public ThumbnailExtractionResult(string outputPath, BitmapImage image, Exception exception)
            : this(outputPath, image, null, exception)
        {
        }

        public ThumbnailExtractionResult(string outputPath, BitmapImage image, byte[] imageData, Exception exception)
        {
            OutputPath = outputPath;
            Image = image;
            ImageData = imageData;
            Exception = exception;
        }

        public string OutputPath { get; private set; }

        public BitmapImage Image { get; private set; }

        public byte[] ImageData { get; private set; }

        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// The picture was empty, so the result holds the empty placeholder.
    /// </summary>
    public class EmptyImageException : Exception
    {
        public EmptyImageException()
            : base("The image is empty.")
        {
        }
    }
}
