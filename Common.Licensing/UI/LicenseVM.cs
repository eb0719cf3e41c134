/*
 * Backs the license dialog. On construction it reads the current license mode from the shared
 * license service's dongle settings, creates a local or network content model to match, picks
 * regional sales and support addresses, and loads data. It subscribes to the license service
 * through a weak event, so each notification reloads the academic flag and the content model
 * without the service keeping this object alive. Changing LicenseMode replaces the content model
 * and writes the new mode back to the saved settings. The help command extracts an embedded
 * document to the temp folder and opens it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Zalvetor.Common.Services.Interfaces.Licensing;
using Zalvetor.Common.Utils.WPF.Commands;
using Zalvetor.Common.Utils.WPF.MVVM;
using Common.Licensing.Helpers;
using Common.Licensing.Properties;
using Common.Licensing.UI.VM;

namespace Common.Licensing.UI
{
    internal class LicenseVM : BaseVM, IWeakEventListener
    {
        private LicenseModes _licenseMode;

        private NetLicenseViewModel _netDongleData;
        private string _supportEmail;
        private string _salesEmail;
        private ILicenseContent _licenseData;

        /// <summary>
        /// Static, so the extracted help file path is shared by every instance and outlives a
        /// closed window; a null path or a deleted file causes the next call to extract it again.
        /// </summary>
        private static string _helpFile;


        private const string SalesInterEmail = "sales@vendor.example";
        private const string SupportInterEmail = "support@vendor.example";

        private const string SalesUsEmail = "sales@vendor-us.example";
        private const string SupportUsEmail = "support@vendor-us.example";

        private const string HelpFileName = "Help_UFEDProducts.pdf";

        private const string SalesUrl = "http://www.vendor.example/forensic-sales-inquiry";

        private bool _isAcademic;

        public LicenseVM()
        {
            // This metadata default is true only inside the XAML designer, so the designer never
            // subscribes to the live license service.
            if (!(bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                LicenseService.Instance.RegisterWeakEvent(this);
            }

            OpenSalesSiteCommand = new ActionCommand(OpenSalesSiteCommandExecute);
            OpenHelpCommand = new ActionCommand(OpenHelpCommandExecute);

            // The field is set directly rather than through LicenseMode, so reading the stored
            // mode does not log, rebuild the content or save the settings again.
            _licenseMode = LicenseService.Instance.DongleSettings.Mode;

            // Local mode gets the local content model; every other mode gets the network one.
            LicenseData = LicenseMode == LicenseModes.Local ? new LocalLicenseViewModel() : (ILicenseContent)new NetLicenseViewModel();

            var userLocationName = UserLocationService.GetUserLocationName();
            // Both checks must hold. Location "United States" with culture "en-US" picks the US
            // addresses, but the same location with "en-GB", or another location with "en-US",
            // picks the international ones.
            if (userLocationName == "United States" && Thread.CurrentThread.CurrentCulture.Name.Contains("US"))
            {
                SalesEmail = SalesUsEmail;
                SupportEmail = SupportUsEmail;
            }
            else
            {
                SalesEmail = SalesInterEmail;
                SupportEmail = SupportInterEmail;
            }

            // Runs after LicenseData is assigned because LoadData forwards to it.
            LoadData();
        }


        public ICommand OpenSalesSiteCommand
        {
            get; private set;
        }

        public ICommand OpenHelpCommand
        {
            get; private set;
        }

        public string SalesEmail
        {
            get { return _salesEmail; }
            set
            {
                if (_salesEmail != value)
                {
                    _salesEmail = value;
                    OnPropertyChanged("SalesEmail");
                }
            }
        }


        public string SupportEmail
        {
            get { return _supportEmail; }
            set
            {
                if (_supportEmail != value)
                {
                    _supportEmail = value;
                    OnPropertyChanged("SupportEmail");
                }
            }
        }


        public LicenseModes LicenseMode
        {
            get { return _licenseMode; }
            set
            {
                if (_licenseMode != value)
                {
                    _licenseMode = value;
                    OnPropertyChanged("LicenseMode");
                    // Reached only when the value actually changes, so assigning the current mode
                    // neither rebuilds the content nor saves the settings.
                    LicenseModeChanged();
                }
            }
        }

        public ILicenseContent LicenseData
        {
            get { return _licenseData; }
            set
            {
                if (!ReferenceEquals(_licenseData, value))
                {
                    _licenseData = value;
                    OnPropertyChanged("LicenseData");
                }
            }
        }

        public NetLicenseViewModel NetDongleData
        {
            get { return _netDongleData; }
            set
            {
                if (!ReferenceEquals(_netDongleData, value))
                {
                    _netDongleData = value;
                    OnPropertyChanged("NetDongleData");
                }
            }
        }

        public bool IsAcademic
        {
            get { return _isAcademic; }
            set
            {
                if (_isAcademic != value)
                {
                    _isAcademic = value;
                    OnPropertyChanged("IsAcademic");
                }
            }
        }

        private void LicenseModeChanged()
        {
            // In network mode the log line carries configuration, host and port: configuration
            // "Server", host "lic01" and port 5000 give "Server [lic01]:5000". Local mode logs an
            // empty suffix.
            string configString = LicenseMode == LicenseModes.Network ?
                string.Format("{0} [{1}]:{2}", LicenseService.Instance.DongleSettings.Configuration,
                LicenseService.Instance.DongleSettings.DongleNetworkHost,
                LicenseService.Instance.DongleSettings.DongleNetworkPort) : string.Empty;

            LogService.Instance.WriteInfo("License mode: {0} {1}", LicenseMode.ToString(), configString);

            // The new content model goes through the property, which raises the change
            // notification so that bindings pick it up.
            LicenseData = LicenseMode == LicenseModes.Local ? new LocalLicenseViewModel() : (ILicenseContent)new NetLicenseViewModel();

            // The mode is written to the shared settings and saved, so the choice persists beyond
            // this dialog.
            LicenseService.Instance.DongleSettings.Mode = LicenseMode;
            LicenseService.Instance.DongleSettings.Save();
        }


        private void OpenSalesSiteCommandExecute()
        {
            Process.Start(SalesUrl);
        }
        
        private void OpenHelpCommandExecute()
        {
            // The lock covers only the check-and-extract step, so two calls on the same instance
            // cannot write the file at once; the launch runs after the lock is released.
            lock (this)
            {
                // Extraction is skipped when an earlier call already wrote the file and the file
                // still exists.
                if (string.IsNullOrWhiteSpace(_helpFile) || !File.Exists(_helpFile))
                {
                    try
                    {
                        _helpFile = Path.Combine(Path.GetTempPath(), HelpFileName);
                        File.WriteAllBytes(_helpFile, Properties.Resources.Help_UFEDProducts);
                    }
                    catch (Exception ex)
                    {
                        LogService.Instance.WriteError("Failed to save help file: {0}", ex);
                        // Clearing the path makes the next call try extraction again, and
                        // returning avoids starting a process with no file.
                        _helpFile = null;
                        return;
                    }
                }
            }

            // Starting a file path opens it with the program the shell associates with its type.
            Process.Start(_helpFile);
        }

        
        public void LoadData()
        {
            // The academic flag is refreshed first, then the current content model reloads itself.
            IsAcademic = LicenseService.Instance.IsAcademic;
            LicenseData.LoadData();
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only notifications whose manager type implements ILicenseService trigger a reload;
            // any other manager gets false, meaning not handled.
            if (typeof(ILicenseService).IsAssignableFrom(managerType))
            {
                LoadData();
                return true;
            }

            return false;
        }
    }
}
