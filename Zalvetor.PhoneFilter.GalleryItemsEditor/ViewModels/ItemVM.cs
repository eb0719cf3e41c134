/*
 * Presents one gallery item and lets the user replace its thumbnail, a PNG named after the item's
 * Id in the current directory. SetImageCommand asks for an image file, shrinks it to fit 260
 * pixels and overwrites that PNG. It raises change notifications so bindings reload Thumbnail.
 * While a replace runs, Thumbnail shows a loading image; if the PNG is missing, it shows a
 * placeholder.
 */
using Zalvetor.Common.Utils.WPF.Commands;
using Zalvetor.Common.Utils.WPF.MVVM;
using Zalvetor.PhoneFilter.Data.Definition;
using Zalvetor.PhoneFilter.GalleryItemsEditor.Utils;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Zalvetor.PhoneFilter.GalleryItemsEditor.ViewModels
{
   public class ItemVM : BaseVM
   {
      public ItemVM(GalleryItem item)
      {
         Item = item;
      }

      public GalleryItem Item { get; set; }

      public string Name
      {
         get
         {
            return Item.Name;
         }
      }

      public BitmapSource Thumbnail
      {
         get
         {
            var bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = PathUri;
            // OnLoad reads the whole file and releases it, so the PNG can be overwritten later;
            // IgnoreImageCache keeps WPF from returning the old image for the same URI after a
            // replace.
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bi.EndInit();

            return bi;
         }
      }

      public bool IsDirty { get; set; }

      private Uri PathUri
      {
         get
         {
            if (_isReplacing)
            {
               return new Uri("pack://application:,,,/Resources/loading.png");
            }

            var path = ThumbPath;

            if (!File.Exists(path))
            {
               return new Uri("pack://application:,,,/Resources/no_pic.png");
            }

            return new Uri(path);
         }
      }

      private string ThumbPath
      {
         get
         {
            var dir = Directory.GetCurrentDirectory();

            // An item with Id 42 gives gallery-item-42.png in the folder App made current.
            var name = string.Format("gallery-item-{0}.png", Item.Id);
            var path = Path.Combine(dir, name);

            return path;
         }
      }

      public ICommand SetImageCommand
      {
         get
         {
            return new ActionCommand(InternalSetImage);
         }
      }

      private void InternalSetImage()
      {
         var path = SelectImageFile();

         if (string.IsNullOrEmpty(path))
         {
            return;
         }

         BeginReplace();

         try
         {
            var source = BitmapExtensions.CreateFromPath(path);
            // Fits within 260 by 260 without enlarging; see ResizeTo.
            var nSource = source.ResizeTo(260);

            nSource.Save<PngBitmapEncoder>(ThumbPath);
         }
         catch (Exception ex)
         {
            MessageBox.Show(string.Format("Failed to update image ({0})", ex.Message));
         }

         // Runs after both success and failure, so the loading image is cleared and Thumbnail
         // re-reads the file; IsDirty is set in either case too.
         EndReplace();

         IsDirty = true;
         OnPropertyChanged("IsDirty");
      }

      private bool _isReplacing = false;

      private void BeginReplace()
      {
         _isReplacing = true;
         OnPropertyChanged("Thumbnail");
      }

      private void EndReplace()
      {
         _isReplacing = false;
         OnPropertyChanged("Thumbnail");
      }

      private string SelectImageFile()
      {
         var fd = new OpenFileDialog
         {
            Title = string.Format("Select image file for '{0}'", Name),
            CheckFileExists = true,
            Multiselect = false,
            RestoreDirectory = true,
            Filter = "Image Files(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG"
         };

         // ShowDialog returns a nullable bool, so cancelling or closing yields null and
         // InternalSetImage does nothing.
         return fd.ShowDialog() == true ? fd.FileName : null;
      }
   }
}
