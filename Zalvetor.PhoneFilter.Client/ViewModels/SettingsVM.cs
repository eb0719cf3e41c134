using System;
using System.ComponentModel;
using Zalvetor.Logger;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    /// <summary>
    /// Base for settings pages. It tracks dirty, valid and restart-needed state and raises change
    /// notifications for them.
    /// </summary>
    public class SettingsVM : INotifyPropertyChanged
    {
        #region Members

        public string SettingsName { get; set; }
        private bool _restartRequired = false;
        private bool _isDirty = false;
        private bool _isInitialized = false;
        private bool _isValid;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets if the current user made changes.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                // Sets made before initialization finishes are dropped, so values assigned inside
                // OnInit never mark the page dirty.
                if (!IsInitialized) return;
                
                _isDirty = value;
                OnPropertyChanged("IsDirty");
            }
        }

        /// <summary>
        /// Gets or sets if the view model is initialized; changes are not marked dirty before that.
        /// </summary>
        public bool IsInitialized
        {
            get { return _isInitialized; }
            set
            {                
                _isInitialized = value;
                OnPropertyChanged("IsInitialized");
            }
        }

        /// <summary>
        /// Gets whether a dirty value requires a restart of the client.
        /// </summary>
        public bool RestartRequired
        {
            get { return _restartRequired; }
            set
            {
                _restartRequired = value;
                OnPropertyChanged("RestartRequired");
            }
        }

        /// <summary>
        /// Gets if all settings are valid.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                OnPropertyChanged("IsValid");
            }
        } 
        #endregion
        /// <summary>
        /// Calls the virtual OnInit from this constructor, so an override runs before the derived
        /// constructor body and cannot rely on fields that body assigns.
        /// </summary>
        public SettingsVM()
        {
            Initialize();
        }

        #region Methods
        /// <summary>
        /// Can be overridden by derived class to perform extra initialization tasks.
        /// </summary>
        public virtual void OnInit()
        {
        }

        /// <summary>
        /// Refresh all properties and State.
        /// This can be used after a localization change.
        /// </summary>
        public virtual void Refresh()
        {
        }

        /// <summary>
        /// Save VM's Settings.
        /// This methods will be called whenever the settings need to be saved.
        /// The implementing methods are responsible for only saving what has changed.
        /// </summary>
        /// <returns>True if save was succesfull false otherwise.</returns>
        public virtual bool SaveSettings()
        {
            // The default reports success without saving anything.
            return true;
        }

        /// <summary>
        /// Cancel Current changes.
        /// </summary>
        public virtual void Cancel()
        {
        }

        private void Initialize()
        {
            try
            {
                // Order matters: cleared before OnInit so its assignments are not counted as user
                // changes, and set to true only after OnInit returns.
                IsInitialized = false;
                IsValid = true;
                OnInit();
                IsInitialized = true;
            }
            catch (Exception ex)
            {
                // If OnInit throws, the error is only logged and construction still succeeds.
                // IsInitialized then stays false, so IsDirty ignores every later set.
                LoggerService.WriteInfo(string.Format("Error loading SettingsVM: {0} ",ex.StackTrace));
            }

        }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propName)
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null handler.
            PropertyChangedEventHandler handler = PropertyChanged;
            
            if (handler != null) handler(this, new PropertyChangedEventArgs(propName));
        }
        
        
        #endregion
    }
}
