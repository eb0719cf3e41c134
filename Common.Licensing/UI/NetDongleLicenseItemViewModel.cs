/*
 * View-model row for one license on a network dongle, built from a dongle descriptor and a
 * product. The constructor picks that product's license and its SafeNet feature once. The settable
 * properties raise a change notification only when the new value differs from the stored one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Zalvetor.Common.Services.Interfaces.Licensing;
using Zalvetor.Common.Utils.WPF.MVVM;

using Common.Licensing.Dongle;
using Common.Licensing.License;

using SafeNet;
using Zalvetor.Common.Services.Infrastructure.Enums;

namespace Common.Licensing.UI
{
    internal class NetDongleLicenseItemViewModel : BaseVM
    {
        #region Ctor

        public NetDongleLicenseItemViewModel(LicenseDongleDescriptor dongleDesc, LicenseProduct product)
        {
            if (dongleDesc == null)
            {
                throw new ArgumentNullException("dongleDesc");
            }
            Descriptor = dongleDesc;
            // First throws if the dongle carries no license for this product, so callers must
            // check for one before constructing a row.
            _license = dongleDesc.Licenses.First(l => l.Product == product);
            Description = LicenseDescriptionsManager.GetLicenseDescription(_license, true);
            Id = _license.Id;
            // The feature id is the product's numeric enum value as text, so a product with value
            // 3 matches feature id "3".
            string productId = ((int) product).ToString();
            SafeNetFeature feature = dongleDesc.DongleDescriptor.DongleInfo.SafeNetFeatures.Where(f => f.FeatureId == productId).First();
            // Remaining logins are the limit minus the current count: limit 10 with 7 used gives
            // 3. CanLogin is true only while this is above zero.
            this.LoginsLeft = feature.LoginLimit - feature.LoginCount;
            this.CanLogin = this.LoginsLeft > 0;                
        }

        #endregion Ctor

        private bool _isSelected;
        private List<string> _description;
        private LicenseInfo _license;
        private int _loginLeft;
        private bool _canLogin;

        #region Public Properties

        public LicenseDongleDescriptor Descriptor
        {
            get;
            private set;
        }
        public string Id
        {
            get;
            private set;
        }
        public List<string> Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }
        /// <summary>
        /// The owning list sets this to mark the row whose Id matches the active dongle license.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        /// <summary>
        /// Changing LoginsLeft afterwards does not recompute CanLogin, because each is stored
        /// separately.
        /// </summary>
        public int LoginsLeft
        {
            get { return _loginLeft; }
            set
            {
                if (_loginLeft != value)
                {
                    _loginLeft = value;
                    OnPropertyChanged("LoginsLeft");
                }
            }
        }

        public bool CanLogin
        {
            get { return _canLogin; }
            set
            {
                if (_canLogin != value) 
                { 
                    _canLogin = value;
                    OnPropertyChanged("CanLogin");
                }
            }
        }

        #endregion Public Properties
    }
}
