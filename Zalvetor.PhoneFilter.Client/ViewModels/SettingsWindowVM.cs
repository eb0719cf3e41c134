/*
 * Manages the settings pages, which here is only a general page, and handles OK and Cancel for the
 * settings window. OK is enabled only while some page is dirty. It saves each page in turn and
 * stops at the first failure or exception; the window closes only if every page saved. Cancel
 * reverts the dirty pages and then always closes. Closing raises RequestClose for whatever
 * subscribes to it. If any saved page needs a restart, the application starts itself again with
 * the same arguments and closes its main window.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Zalvetor.Common.Utils.WPF.Commands;
using Zalvetor.Common.Utils.WPF.MVVM;
using Zalvetor.Logger;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    /// <summary>
    /// ViewModel for our Settings window.
    /// </summary>
    public class SettingsWindowVM : BaseVM
    {

        #region Member variables:

        private SettingsVM _currentSettingsPage;

        private ICommand _okCommand = null;

        private ICommand _cancelCommand = null;

        #endregion Member variables

        #region Events:

        /// <summary>
        /// Event occurs when this ViewModel requests its UI to be closed.
        /// </summary>
        public event EventHandler RequestClose;

        #endregion Events

        #region Commands:

        /// <summary>
        /// Command for clicking OK: Save the current configuration before the window closes.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                // The command is built once and cached. Its CanExecute predicate reads
                // SettingsAreDirty, so OK stays unavailable until a page reports a change.
                return _okCommand ?? (_okCommand = new ActionCommand(RunOkCommand, () => SettingsAreDirty));
            }
        }

        /// <summary>
        /// Command for clicking the Cancel button.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new ActionCommand(RunCancelCommand, () => true));
            }
        }

        #endregion Commands

        #region Properties:

        public ObservableCollection<SettingsVM> SettingsPages { get; private set; }

        public SettingsVM CurrentSettingsPage
        {
            get { return _currentSettingsPage; }
            set
            {
                if (_currentSettingsPage != value)
                {
                    _currentSettingsPage = value;
                    OnPropertyChanged("CurrentSettingsPage");
                }
            }
        }

        public bool SettingsAreDirty
        {
            // This is false for an empty collection.
            get { return SettingsPages.Any(s => s.IsDirty); }
        }

        #endregion Properties

        #region Constructor

        public SettingsWindowVM()
        {
            SettingsPages = new ObservableCollection<SettingsVM>
            {
                new GeneralSettingsVM()
            };

            // First() throws on an empty collection, so the pages must be added before this line.
            CurrentSettingsPage = SettingsPages.First();
        }

        #endregion Constructor
 


        /// <summary>
        /// Request to close this ViewModel's UI.
        /// </summary>
        public void Close()
        {
            // If nothing has subscribed, no close happens. The null check avoids a
            // NullReferenceException in that case.
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
            }
        }

        private void RunOkCommand()
        {
            var canClose = true;

            // When nothing is dirty, OK closes the window without saving anything.
            if (SettingsAreDirty)
            {
                canClose = SaveAllSettings();
            }

            if (canClose)
                Close();
        }

        private void RunCancelCommand()
        {
            var canClose = OnCancelling();

            if (canClose)
                Close();
        }

        /// <summary>
        /// Call this method before the window is closed.
        /// </summary>
        /// <returns>True if the window can be closed.</returns>
        public bool OnCancelling()
        {
            if (SettingsAreDirty)
            {
                foreach (var page in SettingsPages)
                {
                    try
                    {
                        page.Cancel();
                        // The dirty flag is cleared only if Cancel did not throw. A page that
                        // fails is logged, stays dirty, and the loop goes on with the remaining
                        // pages.
                        page.IsDirty = false;
                    }
                    catch (Exception ex)
                    {
                        LoggerService.WriteInfo(string.Format("RunCancelCommand(): {0} ", ex.StackTrace));
                    }
                }
            }
            // This always returns true, so cancelling closes the window even when failures were
            // logged.
            return true;
        }

        private bool SaveAllSettings()
        {
            var restartRequired = false;

            //try to save settings
            foreach (var page in SettingsPages)
            {
                try
                {
                    // A false result or an exception returns false at once. Pages saved earlier
                    // keep their cleared dirty flags, and later pages are not saved.
                    var settingsSaved = page.SaveSettings();
                    if (!settingsSaved)
                        return false;

                    else
                    {
                        if (page.RestartRequired)
                            restartRequired = true;

                        page.IsDirty = false;
                    }
                }
                catch (Exception ex)
                {
                    LoggerService.WriteInfo(string.Format("ConfigService.SaveAllSettings(): {0} ", ex.StackTrace));
                    return false;
                }
            }

            //handle restart
            if (restartRequired)
            {
                var newProcessArgs = string.Empty;
                var prevCommandLineArgs = Environment.GetCommandLineArgs();
                // The loop starts at 1 to skip element 0, the executable path. Each remaining
                // argument is quoted and followed by a space, so the arguments a and b c become
                // "a" "b c" .
                for (var i = 1; i < prevCommandLineArgs.Length; i++)
                    newProcessArgs += "\"" + prevCommandLineArgs[i] + "\" ";
                // This starts the executing assembly's file again and closes the main window. True
                // is still returned, so RunOkCommand also calls Close.
                Process.Start(Assembly.GetExecutingAssembly().Location, newProcessArgs);
                Application.Current.MainWindow.Close();
            }
            return true;
        }
    }
}
