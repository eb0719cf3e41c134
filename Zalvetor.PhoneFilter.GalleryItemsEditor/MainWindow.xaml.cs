/*
 * Main window; App sets its data context at startup.
 */
using System.Windows;

namespace Zalvetor.PhoneFilter.GalleryItemsEditor
{
   public partial class MainWindow : Window
   {
      public MainWindow()
      {
         InitializeComponent();
      }
   }
}
