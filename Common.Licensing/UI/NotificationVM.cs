/*
 * Backs the license-expiry notification window. At load it picks the license to warn about,
 * computes the days left, offers the reminder intervals that still fit before expiry, and builds a
 * product-name list and an expiry sentence from localized resources. Setting the product names,
 * the license word or the day count rebuilds the sentence, which is produced only once both
 * strings are filled. Choosing an interval stores it at once through LicenseExpirationNotificator.
 * A flag chooses US or international contacts from the user's location and the thread culture.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Text;
using Common.Licensing.License;
using Common.Licensing.License.Features;
using Common.Licensing.Notification;
using Zalvetor.Common.Services.Infrastructure.Enums;
using Zalvetor.Common.Utils.WPF.Commands;
using Zalvetor.Common.Utils.WPF.MVVM;
using Common.Licensing.Helpers;
using Zalvetor.Common.Services.Infrastructure;
using Common.Resources;
using System.Windows.Input;
using System.Diagnostics;
using System.Threading;


namespace Common.Licensing.UI
{
    internal class NotificationVM : BaseVM
    {
        /// <summary>
        /// Maps each reminder resource key to the number of days it stands for. These are the keys
        /// used by the threshold table below.
        /// </summary>
        readonly Dictionary<string, int> _notificationTimeNameToDays = new Dictionary<string, int>
            {
                {"LIC_60days", 60},
                {"LIC_30days", 30},
                {"LIC_5days", 5},
                {"LIC_4days", 4},
                {"LIC_3days", 3},
                {"LIC_2days", 2},
                {"LIC_1day", 1},
                {"LIC_3weeks", 21},
                {"LIC_2weeks", 14},
                {"LIC_1week", 7}
            };

        /// <summary>
        /// Reminder choices indexed by days left. FillDaysSelection walks these entries in their
        /// written descending order and keeps the last key not below the days left, so the order
        /// must stay descending. With 10 days left, keys 90 through 14 qualify and 7 stops the
        /// walk, giving one week and 5 to 1 days. More than 90 days gives nothing, and 1 day or
        /// less, expired included, ends on the null entry.
        /// </summary>
        readonly Dictionary<int, List<string>> _daysToExpireToNotificationTimeNames = new Dictionary<int, List<string>>
            {
                {90, new List<string>(new string[]{ "LIC_60days", "LIC_30days"})},
                {60, new List<string>(new string[]{ "LIC_30days", "LIC_3weeks", "LIC_2weeks", "LIC_1week" })},
                {30, new List<string>(new string[]{ "LIC_3weeks", "LIC_2weeks", "LIC_1week", "LIC_5days", "LIC_4days", "LIC_3days", "LIC_2days", "LIC_1day" })},
                {21, new List<string>(new string[]{ "LIC_2weeks", "LIC_1week", "LIC_5days", "LIC_4days", "LIC_3days", "LIC_2days", "LIC_1day" })},
                {14, new List<string>(new string[]{ "LIC_1week", "LIC_5days", "LIC_4days", "LIC_3days", "LIC_2days", "LIC_1day" })},
                {7, new List<string>(new string[]{ "LIC_5days", "LIC_4days", "LIC_3days", "LIC_2days", "LIC_1day" })},
                {5, new List<string>(new string[]{ "LIC_4days", "LIC_3days", "LIC_2days", "LIC_1day" })},
                {4, new List<string>(new string[]{ "LIC_3days", "LIC_2days", "LIC_1day" })},
                {3, new List<string>(new string[]{ "LIC_2days", "LIC_1day" })},
                {2, new List<string>(new string[]{ "LIC_1day" })},
                {1, null},
            };
        
        private bool _showInternationalContacts;
        private LicenseInfo _closestExpiringLicense;
        private string _expireMessage;
        private string _notificationProductsNames;
        private string _licenseString;
        private int _daysToExpire;
        private string _licenseExpirationDateString;
        private bool _showDaysSelection;
        private Dictionary<int, string> _daysSelectionComboBoxTextAndValues;
        private KeyValuePair<int, string> _selectedDays;

        public NotificationVM()
        {
            //When in design mode, the desgin window will show the data we supply the widow with, so no need to update the message.
            bool designMode = (bool)System.ComponentModel.DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;

            // Outside the designer, LoadData runs inside the constructor, so
            // LicenseExpirationNotificator and the resource and location services are read when
            // the view model is created.
            if (!designMode)
                LoadData();
        }

        #region ExpireMessage

        public string ExpireMessage
        {
            get { return _expireMessage; }
            set
            {
                _expireMessage = value;
                OnPropertyChanged("ExpireMessage");
            }
        }
        #endregion

        #region NotificationProductsNames

        public string NotificationProductsNames
        {
            get { return _notificationProductsNames; }
            set
            {
                _notificationProductsNames = value;
                // LoadData assigns this property last, so this rebuild is the one that first finds
                // both strings filled.
                BuildExpireMessage();
                OnPropertyChanged("NotificationProductsNames");
            }
        }
        #endregion

        #region LicenseString

        public string LicenseString
        {
            get { return _licenseString; }
            set
            {
                _licenseString = value;
                BuildExpireMessage();
                OnPropertyChanged("LicenseString");
            }
        }
        #endregion

        #region DaysToExpire

        public int DaysToExpire
        {
            get { return _daysToExpire; }
            set
            {
                // Negative values mean the license has already expired; BuildExpireMessage turns
                // them into an "expired days ago" phrase.
                _daysToExpire = value;
                BuildExpireMessage();                
                OnPropertyChanged("DaysToExpire");
            }
        }
        #endregion

        #region LicenseExpirationDate

        public string LicenseExpirationDateString
        {
            get { return _licenseExpirationDateString; }
            set
            {
                _licenseExpirationDateString = value;
                OnPropertyChanged("LicenseExpirationDateString");
            }
        }
        #endregion

        #region ShowDaysSelection

        public bool ShowDaysSelection
        {
            get { return _showDaysSelection; }
            set
            {
                _showDaysSelection = value;
                OnPropertyChanged("ShowDaysSelection");
            }
        }
        #endregion

        #region DaysSelectionComboBoxTextAndValues

        public Dictionary<int, string> DaysSelectionComboBoxTextAndValues
        {
            get { return _daysSelectionComboBoxTextAndValues; }
            set
            {
                _daysSelectionComboBoxTextAndValues = value;
                OnPropertyChanged("DaysSelectionComboBoxTextAndValues");
            }
        }
        #endregion

        #region SelectedDays

        public KeyValuePair<int, string> SelectedDays
        {
            get { return _selectedDays; }
            set
            {
                _selectedDays = value;
                // Every assignment, including the default pick in FillDaysSelection, stores the
                // chosen day count (the key) for the closest expiring license right away. The
                // value is only display text.
                LicenseExpirationNotificator.SetLicenseNotification(_closestExpiringLicense, _selectedDays.Key);
                OnPropertyChanged("SelectedDays");
            }
        }
        #endregion

        #region ShowIntlContacts
        public bool ShowIntlContacts
        {
            get
            {
                return _showInternationalContacts;
            }
        }
        #endregion

        #region ShowUSContacts
        public bool ShowUSContacts
        {
            get
            {
                // Always the opposite of ShowIntlContacts. Neither raises a change notification;
                // both follow the flag set in LoadData.
                return !_showInternationalContacts;
            }
        }
        #endregion

        #region commands

        #region ShowLicenseDetailsCommand
        public ICommand ShowLicenseDetailsCommand
        {
            get
            {
                // Each read creates a new command. Its parameter is the window passed on as owner
                // of the license dialog.
                return new ActionCommand<Window>(win => ShowLicenseDetailsCommandInternal(win));
            } 
        }

        private static void ShowLicenseDetailsCommandInternal(Window win)
        {
            LicenseService.Instance.ShowDialogLicenseWindow(win);
        }
        #endregion

        #region OpenSalesInquiryCommand
        public ICommand OpenSalesInquiryCommand
        {
            get
            {
                return new ActionCommand(() =>
                {
                    Process.Start("http://www.vendor.example/forensic-sales-inquiry");
                });
            } 
        }
        #endregion

        #region OpenSupportInquiryCommand
        public ICommand OpenSupportInquiryCommand
        {
            get
            {
                return new ActionCommand(() =>
                {
                    Process.Start("http://www.vendor.example/mobile-forensics/support");
                });
            }
        }
        #endregion
        #endregion


        #region methods
        /// <summary>
        /// Order matters. FillDaysSelection sets DaysToExpire and the selection first.
        /// BuildNotificationProductNames then sets LicenseString while the names are still blank.
        /// Only the final NotificationProductsNames assignment finds both strings filled and builds
        /// the message. The dictionary is replaced on each call, so a repeated load does not hit
        /// duplicate keys.
        /// </summary>
        public void LoadData()
        {
            DaysSelectionComboBoxTextAndValues = new Dictionary<int, string>();

            FillDaysSelection();

            NotificationProductsNames = BuildNotificationProductNames(LicenseExpirationNotificator.NotifyLicenses);

            // The location test is an exact, case-sensitive match and the culture test a substring
            // check, so en-US passes while en-GB shows international contacts.
            string location = UserLocationService.GetUserLocationName();
            //US contacts are shown only if location is US and culture is US
            if (location == "United States" &&
                Thread.CurrentThread.CurrentCulture.Name.Contains("US"))
            {
                _showInternationalContacts = false;
            }
            else
            {
                _showInternationalContacts = true;
            }
        }

        private void BuildExpireMessage()
        {
            //If we still don't know for which license (or licenses if more than one), governs the message
            //or how many days to expire is left - don't build the message
            if (string.IsNullOrWhiteSpace(NotificationProductsNames) || 
                String.IsNullOrWhiteSpace(LicenseString))
                return;


            string message = ResourceService.GetString("LIC_LicenseExpireNotification_F");
            // Zero days counts as "will expire in 0 days"; -3 becomes "already expired 3 days ago"
            // through Math.Abs.
            string left = DaysToExpire >= 0
                ? ResourceService.GetString("LIC_WillExpireInXDays_F", new object[] { DaysToExpire })
                : ResourceService.GetString("LIC_AlreadyExpiredXDaysAgo_F", new object[] { Math.Abs(DaysToExpire) });

            // Format arguments are {0} the product names, {1} the singular or plural license word
            // and {2} the days phrase.
            ExpireMessage = String.Format(message, NotificationProductsNames, LicenseString, left);
        }

        /// <summary>
        /// Expects LicenseToNotify to be set, since its Expires value is read straight away.
        /// </summary>
        private void FillDaysSelection()
        {
            _closestExpiringLicense = LicenseExpirationNotificator.LicenseToNotify;
            LicenseExpirationDateString = _closestExpiringLicense.Expires.ToString(ResourceService.GetString("LIC_ExpiryDateFormat"));

            DaysToExpire = LicenseExpirationNotificator.DaysToExpire(_closestExpiringLicense.Expires);

            List<string> notificationTimes = null;
            // Relies on the descending order of the threshold table; see that table's comment for
            // a worked case.
            foreach (var pair in _daysToExpireToNotificationTimeNames)
            {
                if (pair.Key < DaysToExpire)
                    break;

                notificationTimes = pair.Value;
            }

            if (notificationTimes == null)
            {
                ShowDaysSelection = false;
                // notificationTimes will be null if we don't want to notify in this interval of days until expiration.
                LicenseExpirationNotificator.SetLicenseNotification(_closestExpiringLicense, 0);
                return;
            }
            
            ShowDaysSelection = true;

            foreach (string notificationTimeName in notificationTimes)
            {
                // Keyed by day count with the localized label as value. A repeated day count would
                // make Add throw; the lists in the table contain none.
                DaysSelectionComboBoxTextAndValues.Add(_notificationTimeNameToDays[notificationTimeName], ResourceService.GetString(notificationTimeName));
            }

            // The first entry added, which is the longest interval offered, becomes the default
            // and is stored through the SelectedDays setter.
            SelectedDays = DaysSelectionComboBoxTextAndValues.First();
        }

        /// <summary>
        /// Collapses the notified licenses to one entry per product, merging feature flags of
        /// licenses for the same product with EnumExtensions.Merge, then joins one display text per
        /// product with commas. As a side effect it sets LicenseString before the caller assigns
        /// the returned names.
        /// </summary>
        private string BuildNotificationProductNames(IEnumerable<LicenseInfo> notifyLicenses)
        {
            Dictionary<LicenseProduct, LicenseInfo> licsByProduct = new Dictionary<LicenseProduct, LicenseInfo>();

            foreach (LicenseInfo lic in notifyLicenses)
            {
                LicenseInfo currLicense;

                if (licsByProduct.TryGetValue(lic.Product, out currLicense))
                {
                    // In case this is a product license with more licenses which govern it's functionalities
                    currLicense.Features = EnumExtensions.Merge(currLicense.Features, lic.Features);
                }
                else
                {
                    // A new LicenseInfo is stored, so later merges change this copy and not the
                    // objects from NotifyLicenses.
                    licsByProduct[lic.Product] = new LicenseInfo(lic.Id){Product = lic.Product, Features = lic.Features};
                }
            }

            StringBuilder result = new StringBuilder();

            LicenseInfo current;
            foreach (var pair in licsByProduct)
            {
                current = pair.Value;

                // For LicenseProduct.PhysicalAnalyzer the product name is listed only when the
                // physical-functionality flag is present, and its feature description always
                // follows.
                if (current.Product == LicenseProduct.PhysicalAnalyzer)
                {
                    //Special case for Physical Analyzer
                    if (current.Features.HasFlag(PAFeatures.PA_PhysicalFunctionality)) 
                    {
                        result.AppendFormat("{0}, ", ResourceService.GetString(current.Product, true, null));
                    }

                    result.Append(LicenseDescriptionsManager.GetFeaturesDescription(current, true) + ", ");
                }
                else
                {
                    result.Append(LicenseDescriptionsManager.GetProductDescription(current.Product) + ", ");
                }
            }

            
            // TrimEnd removes the trailing ", " left by the loop. With no licenses the result is
            // empty, and BuildExpireMessage then returns without building a message.
            string productNames = result.ToString().TrimEnd(new char[]{',', ' '});
            // Uses the plural word when the joined text contains a comma, as in "A, B"; a single
            // name without commas gets the singular.
            LicenseString = ResourceService.GetString(productNames.Contains(",") ? "LIC_Licenses" : "LIC_License");
            return productNames;
        }
        #endregion methods
    }
}
