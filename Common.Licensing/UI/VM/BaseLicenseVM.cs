using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.Licensing.License;
using Common.Resources;
using Zalvetor.Common.Utils.WPF.MVVM;

namespace Common.Licensing.UI.VM
{
    /// <summary>
    /// Base of the licence panels: a title, the panel's state message, the message of the last
    /// update, and the helpers the panels share.
    /// </summary>
    internal abstract class BaseLicenseVM : BaseVM
    {
        string _title;

        protected BaseLicenseVM()
        {
            Message = new MessageItemViewModel();
            UpdateMessage = new MessageItemViewModel();
        }

        public string Title
        {
            get { return _title; }
            protected set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Filled by LoadData.
        /// </summary>
        public MessageItemViewModel Message { get; private set; }

        /// <summary>
        /// Filled by the update commands.
        /// </summary>
        public MessageItemViewModel UpdateMessage { get; private set; }

        public abstract void LoadData();

        /// <summary>
        /// One line per demo entry: its features and the date they end.
        /// </summary>
        protected string BuildDemoFeaturesString(IEnumerable<DemoFeatures> demoFeatures, LicenseInfo license)
        {
            var sb = new StringBuilder();
            foreach (var demo in demoFeatures)
            {
                sb.AppendLine(string.Format("{0} {1} {2}",
                    LicenseDescriptionsManager.GetFeaturesDescription(license.Product, true, demo.Features),
                    ResourceService.GetString("LIC_DemoFeaturesWillExpireOn"),
                    demo.ExpiryDate.ToString(ResourceService.GetString("LIC_ExpiryDateFormat"))));
            }
            return sb.ToString().Trim();
        }

        protected void TryCopyToClipboard(string value)
        {
            SoftLicenseDeactivationVM.TryCopyToClipboard(value);
        }
    }
}
