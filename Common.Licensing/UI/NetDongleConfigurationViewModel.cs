using System;
using System.ComponentModel;
using System.Windows.Input;
using Zalvetor.Common.Utils.WPF.Commands;
using Zalvetor.Common.Utils.WPF.MVVM;
using Common.Resources;

namespace Common.Licensing.UI
{
    /// <summary>
    /// Represents a dongle network configuration view model
    /// </summary>
    class NetDongleConfigurationViewModel : BaseVM, IDataErrorInfo
    {
        /// <summary>
        /// Edits the network key's configuration, host and port on a copy of the service settings.
        /// The copy is saved only on Apply.
        /// </summary>
        NetDongleConfigurations _currentConfiguration;

        DongleSettings _originalValues;

        /// <summary>
        /// Gets or sets the IP / Hostname value
        /// </summary>
        string _host;
        readonly Action _closeAction;

        /// <summary>
        /// Constructor
        /// </summary>
        public NetDongleConfigurationViewModel(Action close)
        {
            _closeAction = close;
            // Clone also writes the current values to the settings store.
            _originalValues = LicenseService.Instance.DongleSettings.Clone();
            ApplyChanges = new ActionCommand(ApplayChangesCommandExecute, ApplayChangesCommandCanExecute);
            CancelChanges = new ActionCommand(CancelChangesCommandExecute);
            CurrentConfiguration = _originalValues.Configuration;
            Host = _originalValues.DongleNetworkHost;
            // A stored 0 is a blank port, as Apply stores it.
            Port = _originalValues.DongleNetworkPort == 0 ? string.Empty : _originalValues.DongleNetworkPort.ToString();
        }

        /// <summary>
        /// Gets or sets the network configuration
        /// </summary>
        public NetDongleConfigurations CurrentConfiguration
        {
            get { return _currentConfiguration; }
            set
            {
                if (_currentConfiguration != value)
                {
                    _currentConfiguration = value;
                    OnPropertyChanged("CurrentConfiguration");
                }
            }
        }

        /// <summary>
        /// Gets or sets the IP / Hostname value
        /// </summary>
        public string Host
        {
            get { return _host; }
            set
            {
                if (_host != value)
                {
                    _host = value;
                    OnPropertyChanged("Host");
                }
            }
        }

        /// <summary>
        /// Gets or sets the network port
        /// </summary>
        string _port;

        /// <summary>
        /// Gets or sets the network port
        /// </summary>
        public string Port
        {
            get { return _port; }
            set
            {
                if (_port != value)
                {
                    _port = value;
                    OnPropertyChanged("Port");
                }
            }
        }

        /// <summary>
        /// Gets or sets the apply changes command
        /// </summary>
        public ICommand ApplyChanges { get; set; }

        /// <summary>
        /// Gets or sets the cancel changes command
        /// </summary>
        public ICommand CancelChanges { get; set; }

        #region IDataErrorInfo Members

        public string Error
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Indicates whether or not there are errors in the data binding
        /// </summary>
        bool _hasErrors;

        /// <summary>
        /// Validation according to property name
        /// </summary>
        /// <param name="columnName">Property name</param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                if (columnName == "Port")
                {
                    if (!string.IsNullOrWhiteSpace(Port))
                    {
                        ushort port;
                        // An empty port is valid. Otherwise the port must parse as a ushort no
                        // higher than 61000, so "61001", "70000" or "abc" are errors.
                        if (!ushort.TryParse(Port, out port) || port < 0 || port > 61000)
                        {
                            result = ResourceService.GetString("LIC_NotValidPotNumber_D");
                        }
                    }
                    // The flag is refreshed only when WPF asks for Port's error, and the Apply
                    // command reads it.
                    _hasErrors = !string.IsNullOrWhiteSpace(result);
                }
                return result;
            }
        }

        #endregion

        bool ApplayChangesCommandCanExecute()
        {
            // Apply is enabled only when there is no port error and the configuration, the host or
            // the port (blank counts as 0, as Apply stores it) changed.
            ushort port;
            return !_hasErrors && (_originalValues.Configuration != CurrentConfiguration ||
                _originalValues.DongleNetworkHost != Host ||
                _originalValues.DongleNetworkPort != (ushort.TryParse(Port, out port) ? port : 0));
        }

        void ApplayChangesCommandExecute()
        {
            _originalValues.Configuration = CurrentConfiguration;
            _originalValues.DongleNetworkHost = Host;
            // A blank port is stored as 0.
            _originalValues.DongleNetworkPort = string.IsNullOrWhiteSpace(Port) ? (ushort) 0 : ushort.Parse(Port);
            // Saving raises OnSettingsChanged before the license is verified again and the window
            // closes.
            LicenseService.Instance.DongleSettings.Save(_originalValues);
            LicenseService.Instance.VerifyLicense();

            _closeAction.Invoke();
        }

        void CancelChangesCommandExecute()
        {
            // Cancel closes the window without saving the copy.
            _closeAction();
        }
    }
}
