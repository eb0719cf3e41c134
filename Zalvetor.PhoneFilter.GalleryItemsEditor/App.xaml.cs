/*
 * Runs at startup: makes sure a gallery items folder is chosen, registers the client's string
 * resources, then opens the main window with a MainVM as its data context. If the user cancels the
 * folder dialog, the application shuts down before any window is created. The chosen folder
 * becomes the process's current directory, which ItemVM reads to find thumbnail files.
 */
using Zalvetor.PhoneFilter.GalleryItemsEditor.Properties;
using Zalvetor.PhoneFilter.GalleryItemsEditor.ViewModels;
using Common.Resources;
using System.IO;
using System.Resources;
using System.Windows;

namespace Zalvetor.PhoneFilter.GalleryItemsEditor
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (!LoadGalleryItemsFolder())
            {
                // Shutdown does not end this method, so the return is needed to stop the window
                // from being created.
                Application.Current.Shutdown();

                return;
            }

            // The catalogue names its questions and items from the client's strings.
            ResourceService.AppendMainResource(new ResourceManager("Zalvetor.PhoneFilter.GalleryItemsEditor.Properties.PhoneFilterStrings", typeof(App).Assembly));

            Application.Current.MainWindow = new MainWindow { DataContext = new MainVM() };
            Application.Current.MainWindow.Show();
        }

        private static bool LoadGalleryItemsFolder()
        {
            string path;

            // The folder is asked for once and then kept in user settings. A saved folder that no
            // longer exists is asked for again.
            if (string.IsNullOrEmpty(Settings.Default.FolderPath) || !Directory.Exists(Settings.Default.FolderPath))
            {
                var fbd = new System.Windows.Forms.FolderBrowserDialog { Description = "Select Gallery Items folder" };

                if (fbd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }

                path = fbd.SelectedPath;

                Settings.Default.FolderPath = path;
                Settings.Default.Save();
            }
            else
            {
                path = Settings.Default.FolderPath;
            }

            // ItemVM builds every thumbnail path from the current directory, so this must run
            // before any view model is made.
            Directory.SetCurrentDirectory(path);

            return true;
        }
    }
}
