/*
 * Drives the software license deactivation dialog for two license formats, chosen from the active
 * software license's version: version 2 sets the V2 flags and file name, and any other version
 * sets the V5 ones. Both flows get deactivation data from the license service and write it to a
 * confirmation file in the user's documents folder. They then switch the visible panel from start
 * to confirmation and relabel the cancel button as close. Service exceptions become localized
 * failure messages shown in the dialog. Other commands open links taken from resources, copy the
 * computer ID or the file path, or show the file in Explorer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Zalvetor.Common.Utils.WPF.Commands;
using Zalvetor.Common.Utils.WPF.MVVM;
using Common.Licensing.Sources.Registry;
using Common.Resources;
using Microsoft.Win32;

namespace Common.Licensing.UI
{
    class SoftLicenseDeactivationVM : BaseVM
    {
        private bool _V5DeactivationVisible;
        private bool _V2DeactivationVisible;
        private string _deactivationFailureMessage;
        private bool _failureMessageVisible;
        private bool _deactivationStartVisible;
        private bool _deactivationConfirmationVisible;
        private string _closeCancelButtonText;
        /// <summary>
        /// Used only on the V5 path, where the computer ID fills the placeholder: ID "ABC123" gives
        /// "deacConfirm-ABC123.dcnf".
        /// </summary>
        private string _deactivationConfirmationFileNameFormat;
        private string _deactivationConfirmationFileName;
        /// <summary>
        /// Full path in the personal documents folder, used for writing, copying and showing the
        /// file; DeactivationConfirmationFilePath exposes only a short display form.
        /// </summary>
        private string _deactivationConfirmationFilePath;

        public SoftLicenseDeactivationVM()
        {
            _failureMessageVisible = false;

            // Any version other than 2 takes this branch.
            if(LicenseService.Instance.ActiveSoftwareLicense.Version != 2)
            {
                // V5
                _V5DeactivationVisible = true;
                _V2DeactivationVisible = false;
                SoftwareLicenseDeactivationTitle = SoftwareLicenseDeactivationTitleWindow = ResourceService.GetString("LIC_SoftwareLicenseDeactivationTitle");
                SoftwareLicenseGenerateV2DeactivationButtonText = ResourceService.GetString("LIC_SoftwareLicenseGenerateV2DeactivationButtonText");
                SoftwareLicenseGenerateV2DeactivationFileText = ResourceService.GetString("LIC_SoftwareLicenseGenerateV2DeactivationFileText");
                SoftwareLicenseDeactivationDeactivationSuccess = ResourceService.GetString("LIC_SoftwareLicenseDeactivationDeactivationSuccess");

                _deactivationConfirmationFileNameFormat = "deacConfirm-{0}.dcnf";
                _deactivationConfirmationFileName = string.Format(_deactivationConfirmationFileNameFormat, LicenseService.Instance.ComputerID);
            }

            else
            {
                // V2
                _V5DeactivationVisible = false;
                _V2DeactivationVisible = true;
                SoftwareLicenseDeactivationTitle = SoftwareLicenseDeactivationTitleWindow = ResourceService.GetString("LIC_SoftwareLicenseDeactivationTitle");
                SoftwareLicenseGenerateV2DeactivationButtonText = ResourceService.GetString("LIC_SoftwareLicenseGenerateV2DeactivationButtonText");
                SoftwareLicenseGenerateV2DeactivationFileText = ResourceService.GetString("LIC_SoftwareLicenseGenerateV2DeactivationFileText");
                // The V2 flow has no success text.
                SoftwareLicenseDeactivationDeactivationSuccess = string.Empty;

                // The V2 file name is fixed, and the file is opened with FileMode.Create, so each
                // V2 deactivation overwrites the same file.
                _deactivationConfirmationFileName = "deactivation_codes.txt";
            }

            // Both flows start on the start panel with a Cancel label; a successful deactivation
            // changes all three.
            _deactivationStartVisible = true;
            _deactivationConfirmationVisible = false;
            _closeCancelButtonText = ResourceService.GetString("LIC_CancelButton");

            // Environment.SpecialFolder.Personal resolves to the user's documents folder on
            // Windows.
            _deactivationConfirmationFilePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), _deactivationConfirmationFileName);
        }

        /// <summary>
        /// These setters raise a notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool V5DeactivationVisible
        {
            get
            {
                return _V5DeactivationVisible;
            }
            set
            {
                _V5DeactivationVisible = value;
                OnPropertyChanged("V5DeactivationVisible");
            }
        }

        public bool V2DeactivationVisible
        {
            get
            {
                return _V2DeactivationVisible;
            }
            set
            {
                _V2DeactivationVisible = value;
                OnPropertyChanged("V2DeactivationVisible");
            }
        }

        public string DeactivationFailureMessage
        {
            get
            {
                return _deactivationFailureMessage;
            }
            set
            {
                _deactivationFailureMessage = value;
                OnPropertyChanged("DeactivationFailureMessage");
            }
        }

        public bool FailureMessageVisible
        {
            get
            {
                return _failureMessageVisible;
            }
            set
            {
                _failureMessageVisible = value;
                OnPropertyChanged("FailureMessageVisible");
            }
        }

        public bool DeactivationStartVisible
        {
            get
            {
                return _deactivationStartVisible;
            }
            set
            {
                _deactivationStartVisible = value;
                OnPropertyChanged("DeactivationStartVisible");
            }
        }

        public bool DeactivationConfirmationVisible
        {
            get
            {
                return _deactivationConfirmationVisible;
            }
            set
            {
                _deactivationConfirmationVisible = value;
                OnPropertyChanged("DeactivationConfirmationVisible");
            }
        }

        public string CloseCancelButtonText
        {
            get
            {
                return _closeCancelButtonText;
            }
            set
            {
                _closeCancelButtonText = value;
                OnPropertyChanged("CloseCancelButtonText");
            }
        }

        public string DeactivationConfirmationFilePath
        {
            get
            {
                // Returns a display form, not the real path: with the V2 name it reads "My
                // Documents\deactivation_codes.txt".
                return @"My Documents\" + _deactivationConfirmationFileName;
            }
        }

        /// <summary>
        /// The five text properties are assigned once in the constructor from localized resources
        /// and raise no notification, so they stay fixed while the dialog is open.
        /// </summary>
        public string SoftwareLicenseDeactivationTitle { get; private set; }

        public string SoftwareLicenseDeactivationTitleWindow { get; private set; }

        public string SoftwareLicenseGenerateV2DeactivationButtonText { get; private set; }

        public string SoftwareLicenseGenerateV2DeactivationFileText { get; private set; }
        
        public string SoftwareLicenseDeactivationDeactivationSuccess { get; private set; }

        public string ComputerID
        {
            get
            {
                // The raw computer ID is formatted into dash-separated groups of three for display
                // and for copying.
                return SplitComputerID(LicenseService.Instance.ComputerID);
            }
        }

        /// <summary>
        /// Each command property returns a new ActionCommand on every read; the commands hold no
        /// state of their own.
        /// </summary>
        public ICommand CopyDeactivationFilePathToClipboard
        {
            get
            {
                return new ActionCommand(() =>
                {
                    // Copies the full path, not the display form, and calls Clipboard directly
                    // rather than through the retry helper.
                    Clipboard.SetText(_deactivationConfirmationFilePath);
                });
            }
        }

        public ICommand OpenContainingFolder
        {
            get
            {
                return new ActionCommand(() =>
                {
                    // The /select switch opens Explorer on the containing folder with the file
                    // highlighted.
                    Process.Start("explorer.exe", "/select, " + _deactivationConfirmationFilePath);
                });
            }
        }

        public ICommand DeactivateSoftwareLicense
        {
            get
            {
                return new ActionCommand(() =>
                {
                    DeactivateSoftwareLicenseInternal();
                });
            }
        }

        public ICommand DeactivateV2SoftwareLicense
        {
            get
            {
                return new ActionCommand(() =>
                {
                    DeactivateV2SoftwareLicenseInternal();
                });
            }
        }

        public ICommand OpenDeactivationLink
        {
            get
            {
                return new ActionCommand(() =>
                {
                    // Link texts come from resources; OpenLink ignores blank ones.
                    OpenLink(ResourceService.GetString("LIC_DeactivationLink"));
                });
            }
        }

        public ICommand OpenDeactivationV2Link
        {
            get
            {
                return new ActionCommand(() =>
                {
                    OpenLink(ResourceService.GetString("LIC_PhysicalAnalyzerLink"));
                });
            }
        }

        public ICommand CopyComputerIDToClipboard
        {
            get
            {
                return new ActionCommand(() =>
                {
                    TryCopyToClipboard(ComputerID);
                });
            }
        }

        private void DeactivateV2SoftwareLicenseInternal()
        {
            try
            {
                // The service returns the raw deactivation code, which is written as a single
                // Base32 text line.
                byte[] deactivationCode = LicenseService.Instance.DeactivateV2SoftwareLicense();
                using (FileStream fileStream = new FileStream(_deactivationConfirmationFilePath, FileMode.Create))
                {
                    StreamWriter sw = new StreamWriter(fileStream);
                    sw.WriteLine(Base32.Encode(deactivationCode));
                    sw.Flush();
                    fileStream.Close();
                }

                // Backup copy to safe folder
                try
                {
                    // The backup is encoded the same way and written under the licensing folder; a
                    // failure here is only logged, so the user still reaches the confirmation
                    // panel.
                    string fileContent = Base32.Encode(deactivationCode);
                    File.WriteAllText(Path.Combine(LicenseService.Instance.LicensingPath, _deactivationConfirmationFileName),
                        fileContent);
                }
                catch (Exception ex)
                {
                    LogService.Instance.WriteError("Failed writing backup of deactivation confirmation!");
                    LogService.Instance.WriteError(ex);
                }

                // Panels switch only after the main file is written; an exception before this
                // point keeps the start panel and shows a failure message.
                DeactivationStartVisible = false;
                DeactivationConfirmationVisible = true;
                CloseCancelButtonText = ResourceService.GetString("LIC_CloseButton");
            }
            catch (LicenseFileFormatException)
            {
                ShowFailureMessage(ResourceService.GetString("LIC_BadUpgradeFileFormat"));
            }
            catch (LicenseRegistryFailureException)
            {
                ShowFailureMessage(ResourceService.GetString("LIC_RegistryFailure"));
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged with details; the known exception types only show
                // their specific message.
                LogService.Instance.WriteError(ex);
                ShowFailureMessage(ResourceService.GetString("LIC_UnexpectedError"));
            }
        }

        private void DeactivateSoftwareLicenseInternal()
        {
            // Selects a single .dlic file; cancelling the dialog does nothing.
            OpenFileDialog fileDialog = new OpenFileDialog()
            {
                Multiselect = false,
                Filter = "License Deactivation files (*.dlic)|*.dlic"
            };

            if (fileDialog.ShowDialog() == true)
            {
                try
                {
                    // The service reads the chosen file and returns confirmation bytes, which are
                    // written unchanged and replace any earlier file with the same name.
                    byte[] deactivationConfirmation = LicenseService.Instance.DeactivateSoftwareLicense(fileDialog.FileName);
                    using (FileStream fileStream = new FileStream(_deactivationConfirmationFilePath, FileMode.Create))
                    {
                        fileStream.Write(deactivationConfirmation, 0, deactivationConfirmation.Length);
                        fileStream.Close();
                    }

                    DeactivationStartVisible = false;
                    DeactivationConfirmationVisible = true;
                    CloseCancelButtonText = ResourceService.GetString("LIC_CloseButton");
                }
                catch (LicenseFileFormatException)
                {
                    ShowFailureMessage(ResourceService.GetString("LIC_BadDeactivationFileFormat"));
                }
                catch (LicenseRegistryFailureException)
                {
                    ShowFailureMessage(ResourceService.GetString("LIC_RegistryFailure"));
                }
                catch (LicenseDeviceIDMismatchException)
                {
                    // A device ID mismatch is caught only on this path and has its own message.
                    ShowFailureMessage(ResourceService.GetString("LIC_DeactivationDeviceIDMismatch"));
                }
                catch (Exception ex)
                {
                    LogService.Instance.WriteError(ex);
                    ShowFailureMessage(ResourceService.GetString("LIC_UnexpectedError"));
                }
            }
        }

        private void ShowFailureMessage(string failureMessage)
        {
            // Shows the message area and sets its text; the start panel stays visible.
            FailureMessageVisible = true;
            DeactivationFailureMessage = failureMessage;
        }

        private void OpenLink(string link)
        {
            // Blank or missing resource strings are skipped instead of being passed to
            // Process.Start.
            if (!string.IsNullOrWhiteSpace(link))
            {
                Process.Start(link);
            }
        }

        /// <summary>
        /// Builds groups of three from the left, so "ABCDEFGHI" becomes "ABC-DEF-GHI"; the dash
        /// added after the last group is trimmed.
        /// </summary>
        private string SplitComputerID(string cid)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < cid.Length; i += 3)
            {
                sb.Append(cid.Substring(i, 3));
                sb.Append("-");
            }
            return sb.ToString().TrimEnd('-');
        }

        internal static void TryCopyToClipboard(string value)
        {
            // Clipboard.SetText can throw while another process holds the clipboard open, so up to
            // three attempts are made 50 ms apart, and each failure is logged.
            for (int i = 0; i < 3; ++i)
            {
                try
                {
                    Clipboard.SetText(value);
                    return;
                }
                catch (Exception ex)
                {
                    LogService.Instance.WriteError(ex);
                    Thread.Sleep(50);
                }
            }

            // Reached only when all three attempts fail; the user is then told with a localized
            // message box.
            MessageBox.Show(ResourceService.GetString("LIC_FailedToSetClipboard"));
        }
    }
}
