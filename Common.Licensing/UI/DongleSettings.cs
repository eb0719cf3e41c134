/*
 * Holds the dongle network settings as properties mirrored from the application's Settings.Default
 * store: host, ID, port, feature, configuration and license mode. Construction loads them from the
 * store. Saving writes a settings object back, saves and reloads the store, reloads this instance
 * from it, and for public saves raises OnSettingsChanged. Clone persists the current values first,
 * so the clone and the store agree; callers edit the clone and pass it to Save(DongleSettings).
 */
using System;

namespace Common.Licensing.UI
{
    using System.Threading;
    using Zalvetor.Common.Services.Infrastructure.Enums;
    using Properties;

    /// <summary>
    /// Represents the Dongle settings
    /// </summary>
    class DongleSettings
    {
        /// <summary>
        /// Backing delegate for OnSettingsChanged; the accessors below combine subscribers into it,
        /// and InternalSave invokes it.
        /// </summary>
        Action _onSettingsChanged;

        /// <summary>
        /// Notified when the settings are changed
        /// </summary>
        public event Action OnSettingsChanged
        {
            add 
            {
                Action current;
                // Lock-free subscribe: combine with the delegate last read, then swap only if the
                // field still holds that delegate. If another thread changed it meanwhile,
                // CompareExchange returns the newer value and the loop retries with it.
                do 
                {
                    current = _onSettingsChanged;
                    var newValue = (Action)Delegate.Combine(current, value);
                    Action previous = Interlocked.CompareExchange(ref _onSettingsChanged, newValue, current);
                    if (ReferenceEquals(previous, current))
                        break;
                } while (true);
            }
            remove
            {
                Action current;
                // Same compare-and-swap retry as add, using Delegate.Remove; removing a handler
                // that was never added leaves the delegate as it was.
                do
                {
                    current = _onSettingsChanged;
                    var newValue = (Action)Delegate.Remove(current, value);
                    Action previous = Interlocked.CompareExchange(ref _onSettingsChanged, newValue, current);
                    if (ReferenceEquals(previous, current))
                        break;
                } while (true);
            }
        }

        /// <summary>
        /// Private parameterless constructor, also used by Clone. It loads every property from the
        /// store, and Clone's object initializer then overwrites them.
        /// </summary>
        DongleSettings()
        {
            RefreshSettings();
        }

        public DongleSettings(LicenseProduct product) : this()
        {
            // On first run, the stored feature is set to the product's numeric value, then saved
            // and reloaded.
            if (Settings.Default.IsFirstTime)
            {
                Settings.Default.DongleNetworkFeature = (int)product;
                Settings.Default.Save();
                Settings.Default.Reload();
            }
        }


        #region Public properties

        /// <summary>
        /// Gets or sets the network host
        /// </summary>
        public string DongleNetworkHost { get; set; }

        /// <summary>
        /// Gets or sets the network id
        /// </summary>
        public string DongleNetworkId { get; set; }

        /// <summary>
        /// Gets or sets the network port
        /// </summary>
        public ushort DongleNetworkPort { get; set; }

        /// <summary>
        /// Gets or sets the dongle network feature
        /// </summary>
        public int DongleNetworkFeature { get; set; }

        /// <summary>
        /// Gets or sets the network configuration
        /// </summary>
        public NetDongleConfigurations Configuration { get; set; }

        public LicenseModes Mode { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Refreshes the settings
        /// </summary>
        private void RefreshSettings()
        {
            DongleNetworkId = Settings.Default.DongleNetworkId;
            // Broadcast is the fallback: if the stored configuration string does not parse as a
            // NetDongleConfigurations name or number, Configuration stays Broadcast.
            Configuration = NetDongleConfigurations.Broadcast;
            NetDongleConfigurations configuration;
            if (Enum.TryParse(Settings.Default.DongleNetworkConfiguration, out configuration))
            {
                Configuration = configuration;
            }
            DongleNetworkPort = Settings.Default.DongleNetworkPort;
            DongleNetworkHost = Settings.Default.DongleNetworkHost;
            DongleNetworkFeature = Settings.Default.DongleNetworkFeature;
            // Mode is stored as an int and cast back without a range check, so a stored number
            // with no matching member becomes an unnamed LicenseModes value.
            Mode = (LicenseModes) Settings.Default.Mode;
        }

        /// <summary>
        /// Uses to clone the current settings
        /// </summary>
        public DongleSettings Clone()
        {
            // Persists this instance's values without logging or raising the event, then copies
            // them. Because InternalSave also reloads this instance from the store, the copy
            // reflects what the store now holds.
            InternalSave(this, false, false);
            return new DongleSettings
            {
                DongleNetworkId = this.DongleNetworkId,
                DongleNetworkFeature = this.DongleNetworkFeature,
                Configuration = this.Configuration,
                DongleNetworkHost = this.DongleNetworkHost,
                DongleNetworkPort = this.DongleNetworkPort,
                Mode = this.Mode,
            };
        }

        /// <summary>
        /// Save the current settings
        /// </summary>
        public void Save()
        {
            // The clone step persists once, silently; this second InternalSave writes the same
            // values again, logs, and raises OnSettingsChanged.
            InternalSave(this.Clone(), true);
        }

        /// <summary>
        /// Saves the new settings
        /// </summary>
        /// <param name="newSettings"></param>
        /// <param name="withEvent"></param>
        /// <param name="log"></param>
        void InternalSave(DongleSettings newSettings, bool withEvent = false, bool log = true)
        {
            if (log)
            {
                LogService.Instance.WriteInfo("Saving Dongle configuration");
            }
            Settings.Default.DongleNetworkId = newSettings.DongleNetworkId;
            Settings.Default.DongleNetworkFeature = newSettings.DongleNetworkFeature;
            // Configuration is stored as its name via ToString, which RefreshSettings parses back
            // with Enum.TryParse.
            Settings.Default.DongleNetworkConfiguration = newSettings.Configuration.ToString();
            Settings.Default.DongleNetworkHost = newSettings.DongleNetworkHost;
            Settings.Default.DongleNetworkPort = newSettings.DongleNetworkPort;
            Settings.Default.Mode = (int)newSettings.Mode;
            // Save, Reload and RefreshSettings run in this order so this instance ends up holding
            // the values as read back from the store, even when newSettings is another object.
            Settings.Default.Save();
            Settings.Default.Reload();
            RefreshSettings();

            // The event fires only for the Save overloads, after the store and this instance are
            // updated; Clone's internal save never raises it.
            if (withEvent && _onSettingsChanged != null)
            {
                _onSettingsChanged();
            }
        }

        /// <summary>
        /// Saves with the specified settings
        /// </summary>
        public void Save(DongleSettings newSettings)
        {
            // Writes the given object's values to the store and reloads this instance from it.
            // newSettings itself is left unchanged unless it is this instance.
            InternalSave(newSettings, true);
        }
    }
}
