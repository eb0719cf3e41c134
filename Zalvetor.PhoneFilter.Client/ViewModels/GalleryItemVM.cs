/*
 * Wraps a gallery item for data binding, exposing its name, selected and enabled flags with change
 * notification, and a thumbnail URI. The thumbnail is found by item id under a folder path shared
 * by every instance, with a packaged placeholder image used when no file exists.
 */
using System.IO;
using System;
using Zalvetor.Common.Utils.WPF.MVVM;
using Zalvetor.PhoneFilter.Data.Definition;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    public class GalleryItemVM : BaseVM
    {
        private bool _isEnabled = true;
        private bool _isSelected;

        public GalleryItemVM(GalleryItem item, GalleryQuestionVM owner)
        {
            Owner = owner;
            Item = item;
        }

        public GalleryItem Item { get; private set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public string Name
        {
            get { return Item.Name; }
        }

        public Uri Thumbnail
        {
            get
            {
                // An item with Id 7 maps to "gallery-item-7.png" under ThumbPath. The file check
                // runs on each read, and ThumbPath must be set first because Path.Combine rejects
                // null.
                var path = Path.Combine(ThumbPath, string.Format("gallery-item-{0}.png", Item.Id));
                return File.Exists(path)?new Uri(path):new Uri("pack://application:,,,/Resources/no_phone_pic.png");
            }
        }

        public GalleryQuestionVM Owner { get; private set; }
        public static string ThumbPath { get; set; }
    }
}
