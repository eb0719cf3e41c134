/*
 * Groups the local dongle and software license view models behind one ILicenseContent. It creates
 * both in the constructor and loads them together.
 */
using System.ServiceProcess;

using Zalvetor.Common.Services.Infrastructure.Enums;
using Zalvetor.Common.Utils.WPF.MVVM;

using Common.Licensing.Dongle;

namespace Common.Licensing.UI.VM
{
    internal class LocalLicenseViewModel : BaseVM, ILicenseContent
    {
        #region Ctor

        public LocalLicenseViewModel()
        {            
            DongleData = new DongleLicenseVM();
            SoftwareData = new SoftwareLicenseVM();
        }

        #endregion Ctor

        private DongleLicenseVM _dongleData;
        private SoftwareLicenseVM _softwareData;

        #region Public Properties
        
        /// <summary>
        /// A change notification is raised only when a different instance is assigned, so bindings
        /// pick up the new child.
        /// </summary>
        public DongleLicenseVM DongleData
        {
            get
            {
                return _dongleData;
            }
            set
            {
                if (_dongleData != value)
                {
                    _dongleData = value;
                    OnPropertyChanged("DongleData");
                }
            }
        }
        public SoftwareLicenseVM SoftwareData
        {
            get
            {
                return _softwareData;
            }
            set
            {
                if (_softwareData != value)
                {
                    _softwareData = value;
                    OnPropertyChanged("SoftwareData");
                }
            }
        }

        #endregion Public Properties

        public void LoadData()
        {
            // Dongle data loads before software data. Both children must be non-null, because
            // neither call is guarded.
            DongleData.LoadData();
            SoftwareData.LoadData();
        }
    }
}
