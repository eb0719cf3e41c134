using System;
using System.Linq;
using System.Windows.Input;
using Common.Licensing.Helpers;
using Common.Licensing.License;
using Common.Licensing.License.Features;
using Common.Licensing.Notification;
using Common.Resources;
using Zalvetor.Common.Utils.WPF.Commands;
using Microsoft.Win32;

namespace Common.Licensing.UI.VM
{
    /// <summary>
    /// View model for the software licence panel: the computer ID, the active software licence,
    /// its demo features, loading a licence file and opening the deactivation window.
    /// </summary>
    class SoftwareLicenseVM : BaseLicenseVM
    {
        string _computerID;
        bool _showSoftwareLicenseDetails;
        string _softwareLicenseExpiryText;
        string _softwareLicenseExpiry;
        string _softwareLicenseFeatures;
        int _softwareLicenseDaysLeft;
        bool _showSoftwareDemoFeatures;
        string _softwareDemoFeaturesText;

        public SoftwareLicenseVM()
        {
            Title = ResourceService.GetString("LIC_SoftwareLicenseDetailsHeader");
            // Passing null makes the load method ask the user for a file.
            LoadSoftwareLicense = new ActionCommand(() => LoadSoftwareLicenseExecute(null));
            // The deactivation window reads the active licence, so it opens only when there is one.
            OpenDeactivationCommand = new ActionCommand<object>(OpenDeactivationCommandExecute,
                parentWindow => LicenseService.Instance.ActiveSoftwareLicense != null);
        }

        #region Properties

        public ICommand LoadSoftwareLicense { get; private set; }

        public ICommand OpenDeactivationCommand { get; private set; }

        public ICommand CopyComputerIDToClipboard
        {
            // A new command is built on each read. ComputerID is read when the command runs, not
            // when it is bound.
            get { return new ActionCommand(() => TryCopyToClipboard(ComputerID)); }
        }

        public string ComputerID
        {
            get { return _computerID; }
            private set
            {
                _computerID = value;
                OnPropertyChanged("ComputerID");
            }
        }

        public bool ShowSoftwareLicenseDetails
        {
            get { return _showSoftwareLicenseDetails; }
            private set
            {
                _showSoftwareLicenseDetails = value;
                OnPropertyChanged("ShowSoftwareLicenseDetails");
            }
        }

        public string SoftwareLicenseExpiryText
        {
            get { return _softwareLicenseExpiryText; }
            set
            {
                _softwareLicenseExpiryText = value;
                OnPropertyChanged("SoftwareLicenseExpiryText");
            }
        }

        public string SoftwareLicenseExpiry
        {
            get { return _softwareLicenseExpiry; }
            set
            {
                _softwareLicenseExpiry = value;
                OnPropertyChanged("SoftwareLicenseExpiry");
            }
        }

        public string SoftwareLicenseFeatures
        {
            get { return _softwareLicenseFeatures; }
            set
            {
                _softwareLicenseFeatures = value;
                OnPropertyChanged("SoftwareLicenseFeatures");
            }
        }

        public int SoftwareLicenseDaysLeft
        {
            get { return _softwareLicenseDaysLeft; }
            set
            {
                _softwareLicenseDaysLeft = value;
                OnPropertyChanged("SoftwareLicenseDaysLeft");
            }
        }

        public bool ShowSoftwareDemoFeatures
        {
            get { return _showSoftwareDemoFeatures; }
            set
            {
                _showSoftwareDemoFeatures = value;
                OnPropertyChanged("ShowSoftwareDemoFeatures");
            }
        }

        public string SoftwareDemoFeaturesText
        {
            get { return _softwareDemoFeaturesText; }
            set
            {
                _softwareDemoFeaturesText = value;
                OnPropertyChanged("SoftwareDemoFeaturesText");
            }
        }

        #endregion Properties

        public override void LoadData()
        {
            // Everything is reset first, so each early return below leaves the details and demo
            // features hidden with no stale text.
            Message.Clear();
            ShowSoftwareLicenseDetails = false;
            ShowSoftwareDemoFeatures = false;
            SoftwareDemoFeaturesText = string.Empty;
            try
            {
                // The computer ID is set before the blacklist and licence checks, so it is shown
                // even when those end the load.
                ComputerID = LicenseService.Instance.ComputerID;

                if (LicenseService.Instance.ComputerBlacklisted)
                {
                    Message.SetMessage(ResourceService.GetString("LIC_ComputerBlacklistedMessage"), MessageStates.Error);
                    return;
                }

                var license = LicenseService.Instance.ActiveSoftwareLicense;
                if (license == null)
                {
                    return;
                }

                ShowSoftwareLicenseDetails = true;
                // As on the dongle panel, days are counted against the version date and never
                // shown below 0.
                SoftwareLicenseDaysLeft = Math.Max(0, LicenseExpirationNotificator.DaysToExpire(license.Expires, VersionDateCalculator.GetVersionDate()));
                SoftwareLicenseExpiry = license.Expires.ToString(ResourceService.GetString("LIC_ExpiryDateFormat"));
                // An empty feature list skips the description. A null or empty description falls
                // back to the no-extra-features text.
                var featureDescription = license.Features.IsEmpty() ? null : LicenseDescriptionsManager.GetFeaturesDescription(license, true);
                SoftwareLicenseFeatures = string.IsNullOrEmpty(featureDescription)
                    ? ResourceService.GetString("LIC_NoExtraFeatures") : featureDescription;

                // An expired licence keeps the details shown but ends before demo features, which
                // stay hidden from the reset above.
                if (license.IsExpired)
                {
                    SoftwareLicenseExpiryText = ResourceService.GetString("LIC_LicenseHasExpiredOn");
                    return;
                }

                SoftwareLicenseExpiryText = ResourceService.GetString(
                    license.Type == LicenseType.Demo ? "LIC_DemoLicenseWillExpireOn" : "LIC_LicenseWillExpireOn");
                var features = LicenseService.Instance.SoftwareDemoFeatures.ToList();
                // Demo features appear only for exactly one entry with features. Zero entries,
                // several entries or one empty entry show nothing.
                if (features.Count == 1 && !features[0].Features.IsEmpty())
                {
                    ShowSoftwareDemoFeatures = true;
                    SoftwareDemoFeaturesText = BuildDemoFeaturesString(features, license);
                }
            }
            catch (LicenseRegistryFailureException ex)
            {
                LogService.Instance.WriteError(ex);
                Message.SetMessage(ResourceService.GetString("LIC_RegistryFailure"), MessageStates.Error);
            }
            catch (Exception ex)
            {
                LogService.Instance.WriteError(ex);
                Message.SetMessage(ResourceService.GetString("LIC_UnexpectedError"), MessageStates.Error);
            }
        }

        void OpenDeactivationCommandExecute(object parentWindow)
        {
            var deactivationWindow = new SoftLicenseDeactivationWindow
            {
                Owner = parentWindow as System.Windows.Window
            };
            deactivationWindow.ShowDialog();
        }

        /// <summary>
        /// Runs after the service refuses the update; with the user's Yes the same file is loaded
        /// again with the override flag.
        /// </summary>
        void OverrideSoftwareLicense(string fileName)
        {
            string message = ResourceService.GetString("LIC_FailedToUpdateLicense_Override_MSG");
            string title = ResourceService.GetString("LIC_OverrideLicense");
            if (System.Windows.MessageBox.Show(message, title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.Yes)
            {
                // If the service refuses again, the catch below asks again. Each No ends the loop.
                LoadSoftwareLicenseExecute(fileName, true);
            }
        }

        /// <summary>
        /// Loads a licence file into the registry; with no file name the user picks one first.
        /// </summary>
        void LoadSoftwareLicenseExecute(string fileName, bool overrideLicense = false)
        {
            // A name of only whitespace counts as no name.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                var dlg = new OpenFileDialog
                {
                    Multiselect = false,
                    Filter = "License file (*.lic)|*.lic"
                };
                // ShowDialog returns a nullable bool, so cancel or a closed dialog both end here
                // with no message.
                if (dlg.ShowDialog() != true)
                {
                    return;
                }
                fileName = dlg.FileName;
            }

            try
            {
                LicenseService.Instance.UpdateSoftwareLicense(fileName, overrideLicense);
                // Load results go to UpdateMessage, kept apart from the panel's state message set
                // in LoadData.
                UpdateMessage.SetMessage(ResourceService.GetString("LIC_SoftLicenseUpdated"), MessageStates.Success);
            }
            catch (LicenseFileFormatException ex)
            {
                LogService.Instance.WriteError(ex);
                UpdateMessage.SetMessage(ResourceService.GetString("LIC_BadLicenseFileFormat"), MessageStates.Error);
            }
            catch (LicenseDeviceIDMismatchException ex)
            {
                LogService.Instance.WriteError(ex);
                UpdateMessage.SetMessage(ResourceService.GetString("LIC_DeviceIDMismatch"), MessageStates.Error);
            }
            catch (LicenseRegistryFailureException ex)
            {
                LogService.Instance.WriteError(ex);
                UpdateMessage.SetMessage(ResourceService.GetString("LIC_RegistryFailure"), MessageStates.Error);
            }
            catch (LicenseNotAllowedToUpdateException)
            {
                // This refusal is not logged. The user decides whether to override.
                OverrideSoftwareLicense(fileName);
            }
            catch (LicenseOfWrongProductException ex)
            {
                LogService.Instance.WriteError(ex);
                // The exception message is the resource key of the text shown.
                UpdateMessage.SetMessage(ResourceService.GetString(ex.Message), MessageStates.Error);
            }
            catch (Exception ex)
            {
                LogService.Instance.WriteError(ex);
                UpdateMessage.SetMessage(ResourceService.GetString("LIC_UnexpectedError"), MessageStates.Error);
            }
        }
    }
}
