/*
 * Tracks the state of a SafeNet/HASP dongle setup and reads the connected dongles. The constructor
 * opens a SafeNetWrapper connection and applies the network host settings through RefreshWrapper.
 * RefreshWrapper runs again whenever DongleSettings raises OnSettingsChanged. The constructor then
 * probes the Windows service named "hasplms". GetDongles repeats that probe before each
 * enumeration and returns an empty list when the service is not running. Status is guarded by
 * _statusSync and logs only when its value changes, so the setter logs a repeated failure with the
 * same status once.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Collections;
using SafeNet;
using Zalvetor.Common.Services.Infrastructure.Enums;
using Zalvetor.Common.Services.Interfaces.Licensing;
using System.Xml.Linq;
using Common.Licensing.Dongle;
using System.Collections.Concurrent;
using Common.Licensing.UI;

namespace Common.Licensing.Dongle
{
    class DongleService
    {
        /// <summary>
        /// Both accessors lock _statusSync. Only this class sets the value, through
        /// CheckDongleServiceStatus and GetDongles.
        /// </summary>
        public DongleStatuses Status
        {
            get
            {
                lock (_statusSync)
                {
                    return _status;
                }
            }

            private set
            {
                lock (_statusSync)
                {
                    var currentStatus = _status;
                    _status = value;

                    // Because logging happens only on a change, setting the same status twice
                    // writes one log line. Since the field starts as UnknownError, a first probe
                    // that also ends in UnknownError logs nothing here.
                    if (currentStatus != value)
                    {
                        // Reading Status here takes _statusSync again on the same thread, which
                        // Monitor allows.
                        switch (Status)
                        {
                            case DongleStatuses.DriverNotInstalled:
                                LogService.Instance.WriteError("Dongle driver not installed.");
                                break;
                            case DongleStatuses.MissingService:
                                LogService.Instance.WriteError("Dongle service is missing.");
                                break;
                            case DongleStatuses.ServiceNotRunning:
                                LogService.Instance.WriteError("Dongle service is not running.");
                                break;
                            case DongleStatuses.UnknownError:
                                LogService.Instance.WriteError("Dongle status error - unknown.");
                                break;
                            case DongleStatuses.Ok:
                                LogService.Instance.WriteInfo("Dongle status is OK.");
                                break;
                        }
                    }
                }
            }
        }

        public DongleSettings DongleSettings { get; private set; }
        private readonly object _statusSync = new object();
        /// <summary>
        /// Holds UnknownError until the constructor's service probe sets a real value.
        /// </summary>
        private DongleStatuses _status = DongleStatuses.UnknownError;
        private SafeNetWrapper _donglewWrapper = null;
        private int _product;
        private Dictionary<string, int> _logins = new Dictionary<string, int>();

        internal  DongleService(LicenseProduct product)
        {
            DongleSettings = new DongleSettings(product);
            DongleSettings.OnSettingsChanged += DongleSettings_OnSettingsChanged;
            // The wrapper must exist before RefreshWrapper calls ServerRefresh on it. A failure to
            // create or open it is logged and rethrown, so the constructor yields no instance
            // without a connection.
            try
            {
                //initialization code
                SafeNetLogger sLogger = new SafeNetLogger();
                _donglewWrapper = new SafeNetWrapper(sLogger, new SafeNetNetworkConfiguration());
                _donglewWrapper.OpenConnection();
            }
            catch (Exception ex)
            {
                LogService.Instance.WriteWarning("Failed to initialize dongle wrapper: {0}", ex);
                throw;
            }
            // A failure here also propagates out of the constructor, since RefreshWrapper
            // rethrows.
            RefreshWrapper();

            _product = (int)product;
            // The boolean result is ignored; the call is made for its effect on Status.
            CheckDongleServiceStatus();
        }

        /// <summary>
        /// Runs on every settings change, so a new host takes effect without recreating the
        /// service. Exceptions from RefreshWrapper propagate to whoever raised the event.
        /// </summary>
        private void DongleSettings_OnSettingsChanged()
        {
            RefreshWrapper();
        }

        private void RefreshWrapper()
        {
            try
            {
                // For a specific host, the previous server entry is removed first. If the new one
                // cannot be set, it is removed again, leaving no specific server rather than a
                // stale one. Any other configuration just clears it.
                if (DongleSettings.Configuration == NetDongleConfigurations.SpesificHost)
                {
                    SafeNetWrapper.RemoveSpecificServer();
                    if (!SafeNetWrapper.SetSpecificServer(DongleSettings.DongleNetworkHost))
                    {
                        LogService.Instance.WriteWarning("Failed to set configuration for spesific host: {0}", DongleSettings.DongleNetworkHost);
                        SafeNetWrapper.RemoveSpecificServer();
                    }
                }
                else
                {
                    SafeNetWrapper.RemoveSpecificServer();
                }

                // Runs after the server configuration changes so the open connection picks it up.
                _donglewWrapper.ServerRefresh();
            }
            catch (Exception ex)
            {
                LogService.Instance.WriteWarning("Failed to refresh dongle wrapper: {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Maps the service state onto DongleStatuses: running gives Ok and any other state gives
        /// ServiceNotRunning. An InvalidOperationException, which ServiceController raises when no
        /// service has that name, gives MissingService, and any other exception gives UnknownError.
        /// Returns true only for Ok.
        /// </summary>
        private bool CheckDongleServiceStatus()
        {
            var hpServiceStatus = new ServiceController();
            hpServiceStatus.ServiceName = "hasplms";
            DongleStatuses status = DongleStatuses.Ok;
            try
            {
                hpServiceStatus.Refresh();
                if (hpServiceStatus.Status != ServiceControllerStatus.Running)
                    status = DongleStatuses.ServiceNotRunning;
            }
            catch (InvalidOperationException ex)
            {
                LogService.Instance.WriteError("Failed to get Hasp service status: {0}", ex);
                status = DongleStatuses.MissingService;
            }
            catch (Exception ex)
            {
                LogService.Instance.WriteError("Failed to get Hasp service status: {0}", ex);
                status = DongleStatuses.UnknownError;
            }

            // Assigning through the property logs the new status when it differs from the previous
            // one.
            Status = status;
            return status == DongleStatuses.Ok;
        }
        /// <summary>
        /// The filter is passed unchanged to the wrapper. Each dongle is wrapped in a
        /// DongleDescriptor, and its data is read after logging in with "0".
        /// </summary>
        internal IEnumerable<DongleDescriptor> GetDongles(SafeNetDongleFilterOptions filter)
        {
            if (!CheckDongleServiceStatus())
                return new List<DongleDescriptor>();

            List<DongleDescriptor> dongles = new List<DongleDescriptor>();

            IEnumerable<SafeNetDongle> safeNetDongles = null;
            try
            {
                safeNetDongles = _donglewWrapper.GetDongles(filter);
            }
            catch (Exception ex)
            {
                LogService.Instance.WriteError("Failed getting dongle infos, Error: {0}", ex);
                // A failed enumeration yields an empty result and marks the status UnknownError;
                // the exception is not rethrown.
                safeNetDongles = new List<SafeNetDongle>();
                this.Status = DongleStatuses.UnknownError;
            }

            foreach (var safeNetDongle in safeNetDongles)
            {
                var dongle = new DongleDescriptor(safeNetDongle);

                try
                {
                    // Data is read only when the login succeeds. A dongle that cannot be logged
                    // into is still returned, with Data left unset. A failed read still logs out.
                    if (dongle.LogIn("0"))
                    {
                        try
                        {
                            byte[] data = safeNetDongle.ReadData();
                            dongle.Data = data;
                        }
                        finally
                        {
                            dongle.LogOut();
                        }
                    }
                    dongles.Add(dongle);
                }
                catch (Exception ex)
                {
                    dongle.LastError = ex;
                    dongle.Status = DongleStatuses.UnknownError;
                }
            }

            return dongles;
        }
        /// <summary>
        /// Returns true when the element's text contains "expiration" anywhere, including text
        /// inside descendants, since XElement.Value concatenates them.
        /// </summary>
        private static bool IsValidSoftwareLicense(XElement haspElement)
        {
            if (haspElement.Value.IndexOf("expiration") != -1)
                return true;
            else
                return false;
        }
    }
}
