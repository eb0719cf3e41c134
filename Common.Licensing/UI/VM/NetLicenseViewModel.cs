/*
 * Network-dongle license panel. It queries network dongles that carry a feature for the current
 * product, lists one selectable row per matching license, and saves the chosen dongle as the
 * network license in the dongle settings. RefreshNetDongles runs the query and sets status
 * messages on the calling thread, then rebuilds Licenses on the UI dispatcher. That rebuild holds
 * a lock on the collection, which ShowDonglesCommandCanExecute and ApplyCommandExecute also take.
 * Commands open the configuration dialog, refresh the list, show or hide it, and apply a
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Input;

using Zalvetor.Common.Utils;
using Zalvetor.Common.Utils.WPF.Commands;

using Common.Licensing.Dongle;
using Zalvetor.Common.Services.Infrastructure.Enums;
using Zalvetor.Common.Services.Interfaces.Licensing;

using SafeNet;

namespace Common.Licensing.UI.VM
{
    internal class NetLicenseViewModel : DongleLicenseVM, ILicenseContent
    {
        #region Ctor

        public NetLicenseViewModel()
        {
            // The product is read once here; every later query and row uses this value.
            _product = LicenseService.Instance.GetProduct();
            ConfigureCommand = new ActionCommand<object>(this.ConfigureCommandExecute);
            RefreshNetDongleCommand = new ActionCommand(this.RefreshNetDongleCommandExecute, this.RefreshNetDongleCommandCanExecute);
            ApplyCommand = new ActionCommand(this.ApplyCommandExecute, this.ApplyCommandCanExecute);
            CancelCommand = new ActionCommand(this.CancelCommandExecute);
            ShowDonglesCommand = new ActionCommand(this.ShowDonglesCommandExecute, this.ShowDonglesCommandCanExecute);
            // The collection must exist before any refresh or can-execute check, since those lock
            // on it.
            Licenses = new ObservableCollection<NetDongleLicenseItemViewModel>();
            Title = Common.Resources.ResourceService.GetString("LIC_NetDongleLicenseDetailsHeader");
        }
        
        #endregion Ctor

        private ObservableCollection<NetDongleLicenseItemViewModel> _licenses;
        private bool _showLicenses;
        private LicenseProduct _product;

        #region Public Properties

        public ICommand ConfigureCommand
        {
            get;
            private set;
        }
        public ICommand RefreshNetDongleCommand
        {
            get;
            private set;
        }
        public ICommand ApplyCommand
        {
            get;
            private set;
        }
        public ICommand CancelCommand
        {
            get;
            private set;
        }
        public ICommand ShowDonglesCommand
        {
            get;
            private set;
        }
        public bool ShowLicenses
        {
            get
            {
                return _showLicenses;
            }
            set
            {
                if (_showLicenses != value)
                {
                    _showLicenses = value;
                    OnPropertyChanged("ShowLicenses");
                }
            }
        }
        public ObservableCollection<NetDongleLicenseItemViewModel> Licenses
        {
            get
            {
                return _licenses;
            }

            private set
            {
                if (_licenses != value)
                {
                    _licenses = value;
                    OnPropertyChanged("Licenses");
                }
            }
        }

        #endregion Public Properties        

        #region Public Methods

        public override void LoadData()
        {
            // Runs the base dongle load before the network query.
            base.LoadData();
            RefreshNetDongles();
        }

        #endregion Public Methods

        #region Commands methods

        #region commands
        private void ConfigureCommandExecute(object parentWindow)
        {
            // The parameter must be a Window or null. The configuration dialog is modal and blocks
            // until it is closed.
            Window window = (Window)parentWindow;
            var dialog = new NetDongleConfigurationWindow();
            dialog.Owner = window;
            dialog.ShowDialog();
        }
        private void ShowDonglesCommandExecute()
        {
            RefreshNetDongles();
            // The list is rebuilt later on the dispatcher, so the panel can appear before the new
            // rows arrive.
            this.ShowLicenses = true;
        }
        private bool ShowDonglesCommandCanExecute()
        {
            lock (this.Licenses)
            {
                // Enabled only while at least one row exists.
                return this.Licenses.Count > 0;
            }
        }
        #endregion commands

        #endregion Commands methods

        #region Private Methods

        protected override bool CanHandleDongles(List<LicenseDongleDescriptor> dongles)
        {            
            // More than one dongle shows a warning and opens the list for a manual choice. None is
            // refused without a message. Only exactly one goes on to the base check.
            if (dongles.Count > 1)
            {
                Message.SetMessage(Common.Resources.ResourceService.GetString("LIC_MoreThanOneDongleFound"), MessageStates.Warning, false);
                this.ShowLicenses = true;
                return false;
            }
            else if (dongles.Count == 0)
            {
                return false;
            }            

            return base.CanHandleDongles(dongles);
        }
        /// <summary>
        /// Network dongles are only queried when DongleStatus is Ok, that is when the dongle service
        /// runs; in any other state the list is cleared.
        /// </summary>
        private void RefreshNetDongles()
        {
            IList<LicenseDongleDescriptor> licenses = null;
            if (LicenseService.Instance.DongleStatus == DongleStatuses.Ok)
            {
                // Feature ids are the product's numeric enum value as text, the same form
                // NetDongleLicenseItemViewModel matches.
                string productStr = ((int)this._product).ToString(); 
                var filter = new SafeNetDongleFilterOptions();
                filter.DongleTypes = ESafeNetDongleTypeFilterOptions.Network;
                filter.FilterByFeatureId = true;
                filter.FeatureIds = new List<string> { productStr };                
                // Beyond the service-side filter, each dongle must list the product's feature and
                // hold at least one license. This is what the feature lookup in the row
                // constructor depends on.
                licenses = LicenseService.Instance.GetDongleLicenses(filter).Where(delegate(LicenseDongleDescriptor d)
                {
                    return d.DongleDescriptor.DongleInfo.SafeNetFeatures.Any(delegate(SafeNetFeature f)
                    {
                         return f.FeatureId == productStr;
                    } ) && d.Licenses.Any();
                }).ToList();
                // A dongle counts as available while that feature has spare logins: limit 5 with 4
                // used qualifies, 5 of 5 does not.
                var availableLicenses = licenses.Where(delegate(LicenseDongleDescriptor d)
                {
                    return d.DongleDescriptor.DongleInfo.SafeNetFeatures.Any(delegate(SafeNetFeature f)
                    {
                        return f.LoginCount < f.LoginLimit && f.FeatureId == productStr;
                    });
                }).ToList();

                // Warnings appear only when the active dongle license is not among the dongles
                // found. No dongle at all warns unless ShowDongleDetails is set; dongles without
                // spare logins give a separate warning.
                if ((LicenseService.Instance.ActiveDongleLicense == null || !licenses.Any(d => d.Serial == LicenseService.Instance.ActiveDongleLicense.Id)))
                {
                    if (!licenses.Any())
                    {
                        if (!ShowDongleDetails)
                        {
                        Message.SetMessage(Common.Resources.ResourceService.GetString("LIC_NoNetDongleFound_D"), MessageStates.Warning, false);
                        }
                    }
                    else if (!availableLicenses.Any())
                    {
                        Message.SetMessage(Common.Resources.ResourceService.GetString("LIC_NoAvailableNetDongleFound_D"), MessageStates.Warning, false);
                    }
                }
            }
            else
            {
                licenses = new List<LicenseDongleDescriptor>();
            }
            // The rebuild is queued to the UI dispatcher and runs after this method returns, using
            // the list captured above.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (Licenses)
                {
                    Licenses.Clear();
                    string activeId = LicenseService.Instance.ActiveDongleLicense != null ? LicenseService.Instance.ActiveDongleLicense.Id : string.Empty;
                    foreach (LicenseDongleDescriptor d in licenses)
                    {
                        // Only dongles with a license for this product get a row, which the row
                        // constructor requires. The row whose Id equals the active dongle license
                        // Id starts selected.
                        if (d.Licenses.Any(l => l.Product == this._product))
                        {
                            var licenseItem = new NetDongleLicenseItemViewModel(d, this._product);                            
                            licenseItem.IsSelected = licenseItem.Id == activeId;

                            Licenses.Add(licenseItem);
                        }
                    }
                }
            }));
        }

        private void CancelCommandExecute()
        {
            this.ShowLicenses = false;
        }

        private bool ApplyCommandCanExecute()
        {
            // Apply is enabled only for a selected row that has logins left and is not already the
            // active license.
            string activeId = LicenseService.Instance.ActiveDongleLicense != null ? LicenseService.Instance.ActiveDongleLicense.Id : string.Empty;
            return Licenses.Any(l => l.IsSelected && l.LoginsLeft > 0 && l.Id != activeId);
        }
        private void ApplyCommandExecute()
        {
            NetDongleLicenseItemViewModel lic = null;
            try
            {
                // Settings are written in order: network id, Network mode, then Save. Any failure,
                // including having no selected row, is logged and the list stays open.
                lock (this.Licenses)
                {
                    lic = this.Licenses.FirstOrDefault(l => l.IsSelected);
                }
                LicenseService.Instance.DongleSettings.DongleNetworkId = lic.Id;
                LicenseService.Instance.DongleSettings.Mode = LicenseModes.Network;
                LicenseService.Instance.DongleSettings.Save();
                this.ShowLicenses = false;
            }
            catch (Exception ex)
            {
                LogService.Instance.WriteError("Failed to Aaquire license [{0}]: {1}", lic?.Id, ex);
            }
        }

        private void RefreshNetDongleCommandExecute()
        {
            // VerifyLicense runs before the query, which then reads DongleStatus and
            // ActiveDongleLicense.
            LicenseService.Instance.VerifyLicense();
            RefreshNetDongles();
        }

        private bool RefreshNetDongleCommandCanExecute()
        {
            return true;
        }

        #endregion Private Methods
    }
}
