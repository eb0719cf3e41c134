using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Common.Resources;
using Zalvetor.Common.Services.Infrastructure;
using Zalvetor.Common.Services.Interfaces;
using Zalvetor.Common.UI;
using Zalvetor.Logger;
using Zalvetor.PhoneFilter.Client.Utils;
using Zalvetor.PhoneFilter.Client.Utils.PhoneSupport;
using Zalvetor.PhoneFilter.Client.Utils.Tacs;
using Zalvetor.PhoneFilter.Client.ViewModels;
using Zalvetor.PhoneFilter.Data.IO;
using Zalvetor.PhoneFilter.Data.Localization;

namespace Zalvetor.PhoneFilter.Client
{
    /// <summary>
    /// The client's start: ApplicationHost registers the services, checks the licence on the first
    /// activation and shows the main window that StartupMainWindow returns.
    /// </summary>
    public partial class App : ApplicationHost
    {
        /// <summary>
        /// The number of phones loaded at start, before any answer narrows the list.
        /// </summary>
        public static int SupportedPhonesNumber { get; set; }

        /// <summary>
        /// The folder of the exe, where the data files are.
        /// </summary>
        public static string RunPath
        {
            get { return ServiceManager.Get<IApplicationService>().RunPath; }
        }

        protected override void RegisterServices()
        {
            base.RegisterServices();
            ServiceManager.Register<IZipService>(() => new ZipService());
        }

        protected override Window StartupMainWindow()
        {
            try
            {
                // The catalogue and the phone reader read the client's texts through
                // ResourceService, so these come before the main view model.
                ResourceService.AppendMainResource(Client.Properties.Resources.ResourceManager);
                LocalizationService.LoadLanguage(null);
                AddStringResources();

                var mainVM = new MainVM();
                mainVM.FillPhones(PhoneReader.ReadPhones(Path.Combine(RunPath, "phones.xml"), mainVM.Navigator.Container).ToList());
                mainVM.SupportContainer = new SupportContainer();
                mainVM.TacContainer = new TacContainer(Path.Combine(RunPath, "tacs.proccesed.d"), mainVM.Phones);
                GalleryItemVM.ThumbPath = Path.Combine(RunPath, "GalleryItems");

                return new MainWindow { DataContext = mainVM };
            }
            catch (Exception ex)
            {
                LoggerService.WriteFatal(ex);
                MessageBox.Show(ResourceService.GetString(ResourceNames.UnExpectedError) + Environment.NewLine + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Puts every client string, in the chosen language, into the application's resources,
        /// where the views' code looks texts up as WPF resources.
        /// </summary>
        private void AddStringResources()
        {
            foreach (DictionaryEntry entry in Client.Properties.Resources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true))
            {
                var key = (string)entry.Key;
                Resources[key] = ResourceService.GetString(key);
            }
        }
    }
}
