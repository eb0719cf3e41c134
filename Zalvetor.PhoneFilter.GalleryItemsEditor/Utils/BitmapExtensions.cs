/*
 * Helpers that load, scale and save WPF bitmaps for gallery thumbnails. ResizeTo works out a size
 * that fits a box. FastResize scales through a TransformedBitmap, and To96Dpi then copies the
 * pixels into a new 96 DPI bitmap. Save writes the result with any encoder type given as T.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Zalvetor.PhoneFilter.GalleryItemsEditor.Utils
{
   public static class BitmapExtensions
   {
      public static void Save<T>(this BitmapSource source, string path) where T : BitmapEncoder, new ()
      {
         if (source == null)
         {
            throw new ArgumentException("Can't save null source!", "source");
         }

         var enc = new T();
         enc.Frames.Add(BitmapFrame.Create(source));

         // File.Create overwrites any existing file at path.
         using (var stream = File.Create(path))
         {
            enc.Save(stream);
         }
      }

      public static BitmapSource To96Dpi(this BitmapSource source)
      {
         if (source == null)
         {
            return null;
         }

         const double dpi = 96;

         if (source.DpiX == dpi)
         {
            return source;
         }

         var width = source.PixelWidth;
         var height = source.PixelHeight;

         // The stride assumes four bytes per pixel; for 260 by 195 pixels the buffer holds 1040 ×
         // 195 = 202800 bytes.
         var stride = width * 4;
         var data = new byte[stride * height];

         source.CopyPixels(data, stride, 0);

         return BitmapSource.Create(width, height, dpi, dpi, source.Format, null, data, stride);
      }

      public static BitmapSource ResizeTo(this BitmapSource source, int size)
      {
         return ResizeTo(source, size, size);
      }

      public static BitmapSource ResizeTo(this BitmapSource source, int width, int height)
      {
         int nWidth, nHeight;

         // The longer side is capped at the box size and never enlarged, and the other side keeps
         // the ratio, truncated by integer division. For example, 1000 by 750 into 260 gives 260
         // by 195, while 200 by 100 stays 200 by 100. Square images take the height branch.
         if (source.PixelWidth > source.PixelHeight)
         {
            nWidth = source.PixelWidth < width ? source.PixelWidth : width;
            nHeight = source.PixelHeight * nWidth / source.PixelWidth;
         }
         else
         {
            nHeight = source.PixelHeight < height ? source.PixelHeight : height;
            nWidth = source.PixelWidth * nHeight / source.PixelHeight;
         }

         return FastResize(BitmapFrame.Create(source), nWidth, nHeight);
      }

      private static BitmapSource FastResize(BitmapFrame frame, int nWidth, int nHeight)
      {
         var transformed = new TransformedBitmap(frame, new System.Windows.Media.ScaleTransform((double)nWidth / frame.PixelWidth, (double)nHeight / frame.PixelHeight));

         return To96Dpi(transformed);
      }

      public static BitmapSource CreateFromPath(string path)
      {
         return new BitmapImage(new Uri(path, UriKind.Absolute));
      }
   }
}
