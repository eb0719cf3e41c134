using System;

namespace Zalvetor.PhoneFilter.Client.Utils.PhoneSupport
{
    /// <summary>
    /// One capability of a phone from capabilities.csv: a Y/N cell gives Supported, any other cell
    /// gives Data text.
    /// </summary>
    public class SupportItem
    {
        /// <summary>
        /// The phone's (model_id, family_id), which are its (AutoPk, FamilyId).
        /// </summary>
        public Tuple<int, int> Key { get; set; }

        public string Name { get; set; }

        public bool Supported { get; set; }

        /// <summary>
        /// Set when rows of the same phone disagreed on Supported.
        /// </summary>
        public bool Merged { get; set; }

        public string Data { get; set; }

        public bool IsData
        {
            get { return Data != null; }
        }
    }
}
