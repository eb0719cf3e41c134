/*
 * Backs the dongle-license details view. LoadData resets every displayed field, then reads
 * LicenseService.Instance to show one of several results: a driver or service error, a
 * not-connected note, the first dongle's serial and ID, a blacklist error, or the active license's
 * expiry, remaining days and features. The update command lets the user pick a license package and
 * installs it on the single connected dongle. It maps each failure type to a localized message in
 * UpdateMessage, and asks to override when the service refuses the update. All user-facing text
 * comes from ResourceService keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Common.Licensing.Dongle;
using Common.Licensing.License;
using Common.Licensing.License.Features;
using Common.Licensing.Helpers;
using Common.Licensing.Notification;
using Common.Resources;
using Zalvetor.Common.Services.Interfaces.Licensing;
using Zalvetor.Common.Utils.WPF.Commands;
using Microsoft.Win32;

namespace Common.Licensing.UI.VM
{
    #region DongleLicenseVM

    /// <summary>
    /// Display state lives in private fields whose setters raise change notification on every
    /// assignment, even when the value is unchanged, so repeated LoadData calls still refresh the
    /// view.
    /// </summary>
    class DongleLicenseVM : BaseLicenseVM
    {
        bool _showDongleMessage;
        bool _successDongleMessage;
        string _dongleMessageText;

        bool _showDongleDetails;
        bool _showDongleLicenseDetails;
        string _dongleSerial;
        string _dongleID;
        string _dongleLicenseExpiryText;
        string _dongleLicenseExpiry;
        string _dongleLicenseFeatures;
        bool _showDongleDemoFeatures;
        string _dongleDemoFeaturesText;
        int _dongleLicenseDaysLeft;

        bool _shoeUpdateDongle;

        /// <summary>
        /// UpdateDongleLicense passes a null file name, which makes UpdateDongleLicenseExecute open
        /// the file picker; only the override path supplies a name.
        /// </summary>
        public DongleLicenseVM()
        {
            ShowDongleLogCommand = new ActionCommand<object>(ShowDongleLogCommandExecute);
            Title = ResourceService.GetString("LIC_DongleLicenseDetailsHeader");
            UpdateDongleLicense = new ActionCommand(() => UpdateDongleLicenseExecute(null));
        }

        #region Commands

        public ICommand ShowDongleLogCommand { get; private set; }

        #endregion //Commands

        #region Properties

        public virtual bool ShowDongleDetails
        {
            get { return _showDongleDetails; }
            private set
            {
                _showDongleDetails = value;
                OnPropertyChanged("ShowDongleDetails");
            }
        }

        public virtual bool ShowDongleLicenseDetails
        {
            get { return _showDongleLicenseDetails; }
            private set
            {
                _showDongleLicenseDetails = value;
                OnPropertyChanged("ShowDongleLicenseDetails");
            }
        }

        public string DongleSerial
        {
            get { return _dongleSerial; }
            private set
            {
                _dongleSerial = value;
                OnPropertyChanged("DongleSerial");
            }
        }

        public string DongleID
        {
            get { return _dongleID; }
            private set
            {
                _dongleID = value;
                OnPropertyChanged("DongleID");
            }
        }
        public string DongleLicenseExpiryText
        {
            get { return _dongleLicenseExpiryText; }
            set
            {
                _dongleLicenseExpiryText = value;
                OnPropertyChanged("DongleLicenseExpiryText");
            }
        }
        public string DongleLicenseExpiry
        {
            get { return _dongleLicenseExpiry; }
            set
            {
                _dongleLicenseExpiry = value;
                OnPropertyChanged("DongleLicenseExpiry");
            }
        }

        public string DongleLicenseFeatures
        {
            get { return _dongleLicenseFeatures; }
            set
            {
                _dongleLicenseFeatures = value;
                OnPropertyChanged("DongleLicenseFeatures");
            }
        }

        public bool ShowDongleDemoFeatures
        {
            get { return _showDongleDemoFeatures; }
            set
            {
                _showDongleDemoFeatures = value;
                OnPropertyChanged("ShowDongleDemoFeatures");
            }
        }

        public string DongleDemoFeaturesText
        {
            get { return _dongleDemoFeaturesText; }
            set
            {
                _dongleDemoFeaturesText = value;
                OnPropertyChanged("DongleDemoFeaturesText");
            }
        }

        public int DongleLicenseDaysLeft
        {
            get { return _dongleLicenseDaysLeft; }
            set
            {
                _dongleLicenseDaysLeft = value;
                OnPropertyChanged("DongleLicenseDaysLeft");
            }
        }
        public bool ShowDongleMessage
        {
            get { return _showDongleMessage; }
            set
            {
                _showDongleMessage = value;
                OnPropertyChanged("ShowDongleMessage");
            }
        }

        public bool SuccessDongleMessage
        {
            get { return _successDongleMessage; }
            set
            {
                _successDongleMessage = value;
                OnPropertyChanged("SuccessDongleMessage");
            }
        }

        public string DongleMessageText
        {
            get { return _dongleMessageText; }
            set
            {
                _dongleMessageText = value;
                OnPropertyChanged("DongleMessageText");
            }
        }

        /// <summary>
        /// Each read of this property builds a new command, and the lambda reads DongleSerial when
        /// it runs, not when the command is created.
        /// </summary>
        public ICommand CopyDongleSerialToClipboard
        {
            get { return new ActionCommand(() => TryCopyToClipboard(DongleSerial)); }
        }
        public ICommand CopyDongleIDToClipboard
        {
            get { return new ActionCommand(() => TryCopyToClipboard(DongleID)); }
        }

        public ICommand UpdateDongleLicense { get; private set; }

        /// <summary>
        /// Computed from the service with no backing field, so LoadData raises its change
        /// notification by hand to make the view re-read it.
        /// </summary>
        public bool ShowUpdateDongle => LicenseService.Instance.ActiveDongleLicense != null;
        #endregion //Properties

        #region Command Functions

        /// <summary>
        /// The command parameter must be the owning Window: the cast throws for any other non-null
        /// object. The log window then opens modally over it.
        /// </summary>
        void ShowDongleLogCommandExecute(object parentWindow)
        {
            var previousDonglesWindow = new PreviousDonglesWindow
            {
                Owner = (System.Windows.Window)parentWindow
            };
            previousDonglesWindow.ShowDialog();
        }

        #endregion //Command Functions

        /// <summary>
        /// Returns true for a non-empty list. For an empty one it also posts the not-connected info
        /// message, so LoadData only needs to skip the details. Subclasses may override the check.
        /// </summary>
        protected virtual bool CanHandleDongles(List<LicenseDongleDescriptor> dongles)
        {
            if (dongles.Any())
            {
                return true;
            }

            Message.SetMessage(ResourceService.GetString("LIC_DongleIsNotConnectedMessage"), MessageStates.Info);
            return false;
        }

        public override void LoadData()
        {
            // Clears the message and hides every details section first, so a reload never shows
            // leftovers from an earlier dongle or license.
            Message.Clear();
            ShowDongleLicenseDetails = false;
            ShowDongleDetails = false;
            ShowDongleDemoFeatures = false;
            DongleDemoFeaturesText = string.Empty;
            OnPropertyChanged(nameof(ShowUpdateDongle));
            try
            {

                // 2. check dongles .... 
                if (LicenseService.Instance.DongleStatus != DongleStatuses.Ok)
                {
                    // Only these four statuses set a message; any other non-Ok status leaves the
                    // cleared message and hidden sections as they are.
                    switch (LicenseService.Instance.DongleStatus)
                    {
                        case DongleStatuses.DriverNotInstalled:
                            Message.SetMessage(ResourceService.GetString("LIC_DongleDriverNotInstalled"), MessageStates.Error);
                            break;
                        case DongleStatuses.MissingService:
                            Message.SetMessage(ResourceService.GetString("LIC_DongleServiceIsMissing"), MessageStates.Error);
                            break;
                        case DongleStatuses.ServiceNotRunning:
                            Message.SetMessage(ResourceService.GetString("LIC_DongleServiceIsNotRunning"), MessageStates.Error);
                            break;
                        case DongleStatuses.UnknownError:
                            Message.SetMessage(ResourceService.GetString("LIC_DongleFailure"), MessageStates.Error);
                            break;
                    }
                }
                else
                {
                    List<LicenseDongleDescriptor> connectedDongles = LicenseService.Instance.ConnectedDongles;

                    // 3. Display dongle information ....
                    if (CanHandleDongles(connectedDongles))
                    {
                        // Only the first connected dongle is shown, even when several are
                        // attached.
                        LicenseDongleDescriptor current = connectedDongles.First();
                        // If dongle is valid, display its information
                        ShowDongleDetails = true;
                        DongleSerial = current.Serial;
                        // DongleID is derived from whatever serial is current, here the hardware
                        // serial; it is rebuilt below if an active license replaces the serial.
                        DongleID = LicenseService.Instance.BuildDongleID(DongleSerial);

                        // A blacklisted dongle keeps its serial and ID visible but shows the error
                        // instead of any license details.
                        if (LicenseService.Instance.IsDongleBlacklisted)
                        {
                            Message.SetMessage((ResourceService.GetString("LIC_DongleBlacklistedMessage")), MessageStates.Error);
                        }
                        else
                        {
                            // 4. Display license information, if exists.
                            if (LicenseService.Instance.ActiveDongleLicense != null)
                            {
                                // With an active license, the shown serial switches to the license
                                // Id, and the ID is rebuilt from it.
                                DongleSerial = LicenseService.Instance.ActiveDongleLicense.Id;
                                DongleID = LicenseService.Instance.BuildDongleID(DongleSerial);
                                //displaying only active license;
                                var license = LicenseService.Instance.ActiveDongleLicense;
                                ShowDongleLicenseDetails = true;
                                // Days come from DaysToExpire using the expiry and the version
                                // date from VersionDateCalculator. A negative result is clamped,
                                // so -3 is shown as 0.
                                DongleLicenseDaysLeft = LicenseExpirationNotificator.DaysToExpire(license.Expires, VersionDateCalculator.GetVersionDate());
                                if (DongleLicenseDaysLeft < 0)
                                    DongleLicenseDaysLeft = 0;

                                // The date format string is itself a localized resource, so the
                                // expiry layout follows the resource set.
                                DongleLicenseExpiry = license.Expires.ToString(ResourceService.GetString("LIC_ExpiryDateFormat"));
                                // An empty feature set and an empty generated description both
                                // fall back to the same no-extra-features text.
                                if (license.Features.IsEmpty())
                                {
                                    DongleLicenseFeatures = ResourceService.GetString("LIC_NoExtraFeatures");
                                }
                                else
                                {
                                    string featureDescription =
                                        LicenseDescriptionsManager.GetFeaturesDescription(license, true);
                                    DongleLicenseFeatures = string.IsNullOrEmpty(featureDescription)
                                        ? ResourceService.GetString("LIC_NoExtraFeatures") : featureDescription;
                                }

                                // When the license is not expired, the heading tells demo licenses
                                // apart from others. When it is expired, a single has-expired
                                // heading is used and demo features are never shown.
                                if (license.IsExpired == false)
                                {
                                    DongleLicenseExpiryText = ResourceService.GetString(
                                        license.Type == LicenseType.Demo ? "LIC_DemoLicenseWillExpireOn" : "LIC_LicenseWillExpireOn");

                                    // The demo-features line appears only when the service reports
                                    // exactly one entry whose Features are not empty. Two or more
                                    // entries, or a single empty one, leave it hidden.
                                    var features = LicenseService.Instance.DongleDemoFeatures;
                                    var count = features.Count();
                                    if (count > 0)
                                    {
                                        var item = features.First();

                                        if (count == 1 && !item.Features.IsEmpty())
                                        {
                                            ShowDongleDemoFeatures = true;
                                            DongleDemoFeaturesText = BuildDemoFeaturesString(features, license);
                                        }
                                    }
                                }
                                else
                                {
                                    DongleLicenseExpiryText = ResourceService.GetString("LIC_LicenseHasExpiredOn");
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception while reading dongle state is logged and shown as the
                // not-connected info message, not as an error. Fields set before the failure keep
                // their values.
                LogService.Instance.WriteError(ex);
                Message.SetMessage(ResourceService.GetString("LIC_DongleIsNotConnectedMessage"), MessageStates.Info);
            }
        }

        /// <summary>
        /// Reached when the service refuses an update. The user confirms in a Yes/No warning box,
        /// and on Yes the same file is installed again with override set. A blank file name skips
        /// the prompt.
        /// </summary>
        void OverrideDongleLicense(string fileName)
        {
            string message = ResourceService.GetString("LIC_FailedToUpdateLicense_Override_MSG");
            string title = ResourceService.GetString("LIC_OverrideLicense");
            if (!string.IsNullOrWhiteSpace(fileName) &&
                System.Windows.MessageBox.Show(message, title, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.Yes)
            {
                UpdateDongleLicenseExecute(fileName, true);
            }
        }

        void UpdateDongleLicenseExecute(string fileName = null, bool overrideLicense = false)
        {
            List<LicenseDongleDescriptor> dongles = LicenseService.Instance.ConnectedDongles;
            // With more than one dongle attached, the update is refused outright, because the
            // package is only ever written to the first dongle in the list.
            if (dongles.Count > 1)
            {
                System.Windows.MessageBox.Show(ResourceService.GetString("LIC_CanUpdateMultiDongles"));
                return;
            }
            // ShowDialog returns bool?, where both null and false mean no file was chosen; a
            // supplied file name counts as chosen without asking.
            bool? isFileNameChoosen = false;
            if (string.IsNullOrWhiteSpace(fileName))
            {
                OpenFileDialog dlg = new OpenFileDialog
                {
                    Multiselect = false,
                    Filter = "License package (*.lpkg)|*.lpkg"
                };
                isFileNameChoosen = dlg.ShowDialog();
                fileName = dlg.FileName;
            }
            else
            {
                isFileNameChoosen = true;
            }

            if (isFileNameChoosen ?? false)
            {
                try
                {
                    // With no dongle connected, First throws inside this try and the final catch
                    // reports the unexpected-error text. Each specific exception type is caught
                    // before the generic Exception handler.
                    LicenseService.Instance.UpdateDongleLicenseFromZip(dongles.First(), fileName, overrideLicense);
                    UpdateMessage.SetMessage(ResourceService.GetString("LIC_DongleLicenseUpdated"), MessageStates.Success);
                }
                catch (System.IO.FileNotFoundException ex)
                {
                    LogService.Instance.WriteError(ex);
                    
                    UpdateMessage.SetMessage(ResourceService.GetString("LIC_DongleLicenseNotFoundInFile"),
                        MessageStates.Error);
                }
                catch (LicenseFileFormatException ex)
                {
                    LogService.Instance.WriteError(ex);
                    UpdateMessage.SetMessage(ResourceService.GetString("LIC_DongleBadLicenseFileFormat"), MessageStates.Error);
                }
                catch (LicenseDongleFailureException ex)
                {
                    LogService.Instance.WriteError(ex);
                    UpdateMessage.SetMessage(ResourceService.GetString("LIC_DongleFailure"), MessageStates.Error);
                }
                catch (System.IO.FileFormatException ex)
                {
                    LogService.Instance.WriteError(ex);
                    UpdateMessage.SetMessage(ResourceService.GetString("LIC_BadLicenseFileFormat"), MessageStates.Error);
                }
                catch (LicenseNotAllowedToUpdateException)
                {
                    // Not logged: a refused update turns into the override prompt, which can lead
                    // to a second call with overrideLicense set. If that call is refused too, the
                    // prompt appears again.
                    OverrideDongleLicense(fileName);
                }
                catch (LicenseOfWrongProductException ex)
                {
                    LogService.Instance.WriteError(ex);
                    // The exception's message is used as a resource key, so it must name a string
                    // in the resource set.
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

    #endregion DongleLicenseVM
}
