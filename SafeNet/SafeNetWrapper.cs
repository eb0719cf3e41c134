/*
 * Finds SafeNet dongles through a Sentinel admin API connection and returns them as SafeNetDongle
 * objects, loading and filtering their features on request. OpenConnection must run first, because
 * it creates the static admin API object that every instance and every static method here
 * dereferences. GetDongles and GetDongle hand a filter to CreateDongles, which fetches the key
 * list XML, maps its status, deserializes each hasp element and applies the id, type, hardware and
 * feature filters. When the license manager is not found, it falls back to reading HASP-HL key ids
 * through the Hasp API. Static methods change the manager's server address and broadcast search
 * through admin set commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aladdin.HASP;
using System.Xml.Linq;
using SafeNet.Properties;
using System.Net;

namespace SafeNet
{
    public class SafeNetWrapper
    {
        /// <summary>
        /// Guards the one-time creation of the shared admin object and the connect call, so
        /// concurrent OpenConnection calls cannot build two instances.
        /// </summary>
        private static readonly Object _lock = new Object();
        /// <summary>
        /// Static, so the first OpenConnection fixes host and port for the whole process; later
        /// instances with other configurations reuse it unchanged.
        /// </summary>
        private static Sentinel.AdminApi _adminApi;

        private readonly ISafeNetLogger _logger;
        private readonly SafeNetNetworkConfiguration _networkConfiguration;

        internal const string DongleVendorCode = "UKnF6R07GUnrmv61RRSe3dg2zHZ6TrErE4eXa5gMbKPDi9Guxw9K1e/vkoOs1AkZOTCXhQCTSshon0kaebI6kz5f16QQBVjSC5OFuMKcn7+a8QGBTqCCQWaMvqK8HltGJDKdmGwReVKfVSdrhBEdD8HCWIof0nkB8WRO04p8OKhFKxdjkTr+2gh9z9XVuKK6B3HkHsD31vR3w64quHrOVLEk8FRvV+LSk6UswgBohWnxYZSULYs2A6654rfY8g5n1+JbX+SHQIKbKmAQQVvx6Cgwoz3cIemY4O6hd4zzR1O3AbffTs+BTC+zPiL4FWHThcmPpQ2E01oApJ1oi787upipz6CkefpQ0TiVnESRKuR8NWR3BMpAIyEQ0FznrJz+N4zxErc7wM5xkLDFOfi7oGUaL94gupmiGDEUXjajeHIyeeC9bPRPhfNzMOu7JNqojKHkFvlCXUufqcJhtdin0GOzZd4Dk6H9gJwpTJeZN+5xMV2kZg756WtTYenYi+qfxVEUqd2VYcvIor/HkmEE8lrKNcLRfBdSkWcId8l+jRTP+80RH4HVFo8mctDJSWUTQy6p7kT0Q4Cnkk6NJKn7BINOvCS8UBi58kZAGIoxyFB5oifk9V9gxOtEp7dID9UypWY6Dz1ck6SDmjN/QNig8J37kxrAiSnJxls0uL3rQIzeGLBwStHlSJ9mnu9/rNoLRSqKsMmU6Gcq83TH4WIhx5wQwhpwDqjusMBxiNreQ6LCR6bperFajhh+6BybsMUr3JZnfUPtMhGSTsFuvtHOMchvGoKjiOaScXBE2tTJ7VGZ98mSUgG1hvRU0iRUQMkw0Z3Eur6FKMueg4EY1TPy+Y5IbAmNiyp1xAQO8w1CavWOoqYed8CdFwCWrbTSSTXyIttv39E53ZuBUUAbSq6a6kclE/EU8JmFvGpBTAxNwhg=";
        internal const int DongleDataLength = 112;
        private const string SafenetHostPass = "";


        /// <summary>
        /// Both short constructors end in the full one, with null host and port meaning defaults
        /// and a logger that discards output.
        /// </summary>
        public SafeNetWrapper()
            : this(new SafeNetNetworkConfiguration()) { }

        public SafeNetWrapper(SafeNetNetworkConfiguration config)
            : this(new SafeNetLoggerStub(), config) { }

        //Constructor with dependency injection of logger
        public SafeNetWrapper(ISafeNetLogger logger, SafeNetNetworkConfiguration config)
        {
            // Neither argument is checked: a null config fails in OpenConnection, and a null
            // logger fails at the first log call.
            _logger = logger;
            _networkConfiguration = config;
        }

        public Boolean OpenConnection()
        {
            // The admin object is built once, and the port is narrowed to UInt16, so a value above
            // 65535 wraps; for example, 67483 becomes 1947.
            lock (_lock)
            {
                // New api steps...
                if (_adminApi == null)
                    _adminApi = new SafeNet.Sentinel.AdminApi(_networkConfiguration.HostName ?? SafeNetNetworkConfiguration.DefaultHostName, (UInt16)(_networkConfiguration.Port ?? SafeNetNetworkConfiguration.DefaultPort), SafenetHostPass);

                // connect runs on every call, even when the object already existed. Its status is
                // mapped to ESafeNetStatusCode, and unmapped values become UnknownStatus.
                var status = ConvertToESafeNetStatusCodes(_adminApi.connect());

                // An explicit host means a specific server, so broadcast search is turned off;
                // that result is not checked and does not change the returned value.
                if(!string.IsNullOrEmpty(_networkConfiguration.HostName))
                    SetBroadCastSearch(ESafeNetBroadCastOption.Disabled);

                _logger.DebugFormat("OpenConnection() returned with status {0}", status);
                return CheckStatus(status);
            }
        }

        public IEnumerable<SafeNetDongle> GetDongles(SafeNetDongleFilterOptions filter = null)
        {
            // A missing filter becomes default options, and the debug line logs those defaults
            // only in this case, never for caller-supplied filters.
            if (filter == null)
            {
                filter = new SafeNetDongleFilterOptions();
                _logger.DebugFormat(
                    "GetDongles: filter is: DongleTypes: {0}, FeatureIds: {1}, FilterByFeatureId: {2}, FilterHaspSoftwareLicense: {3}, Id: {4}",
                    filter.DongleTypes, filter.FeatureIds, filter.FilterByFeatureId, filter.FilterHaspSoftwareLicense, filter.Id);
            }
            var dongles = CreateDongles(filter);

            return dongles;
        }

        public SafeNetDongle GetDongle(string dongleId)
        {
            // Filters by id alone with no feature list and returns the first match or null. With a
            // null or empty id, the id branch is skipped and the other filters apply.
            var filter = new SafeNetDongleFilterOptions(dongleId, (string[])null);
            var donles = GetDongles(filter);
            var dongle = donles.FirstOrDefault();
            return dongle;
        }

        public void BlinkLocalDongle(string id)
        {
            // Blinking goes to the license manager's web action page on the loopback address and
            // default port, not through the admin API or the configured host. The id is appended
            // as given, the response is closed at once, and a failed request throws from
            // GetResponse.
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:1947/action.html?blinkon=" + id);
            request.GetResponse().Close();
        }

        public void StopBlinkLocalDongle(string id)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:1947/action.html?blinkoff=" + id);
            request.GetResponse().Close();
        }

        public bool ServerRefresh()
        {
            string retInfo = null;

            // Asks the manager to rescan; success is read from the reply text, not from the call's
            // status.
            _adminApi.adminSet("<server_rescan />", ref retInfo);

            return CheckAdminStatusOk(retInfo);
        }

        /// <summary>
        /// method to configure which server the client should connect to
        /// </summary>
        /// <returns>true if the license manager accepted the setting, otherwise false
        ///</returns>
        public static bool SetSpecificServer(string serverAddr)
        {
            // A null or empty address is rejected without contacting the manager.
            if (string.IsNullOrEmpty(serverAddr))
                return false;

            // Exactly localhost, compared ordinally and so case-sensitively, clears any specific
            // server and re-enables broadcast instead. It still returns false whatever the
            // clearing reports.
            if (string.CompareOrdinal(serverAddr, "localhost")==0)
                {
                    RemoveSpecificServer();
                    return false;
                }

            // The address is XML-escaped before going into the command, so characters such as < or
            // & cannot break the element.
            string cmd = @"<config><serveraddr>" + System.Security.SecurityElement.Escape(serverAddr) + "</serveraddr></config>";

            string retInfo = null;

            // Broadcast is disabled whether or not the address was accepted; the returned value
            // reflects only the address command.
            _adminApi.adminSet(cmd, ref retInfo);

            // Disable broadcast - we want to connect to a spesific machine
            SetBroadCastSearch(ESafeNetBroadCastOption.Disabled);

            return CheckAdminStatusOk(retInfo);
        }

        /// <summary>
        /// method to clear specific server
        /// </summary>
        /// <returns>true if the license manager accepted the setting, otherwise false
        ///</returns>
        public static bool RemoveSpecificServer()
        {
            string retInfo = null;

            string cmd = @"<config><serveraddrs_clear/> +</config>";  //ClearServer string

            _adminApi.adminSet(cmd, ref retInfo);

            // Broadcast is re-enabled so servers can be found again once the list is cleared; only
            // the clear command's reply decides the result.
            SetBroadCastSearch(ESafeNetBroadCastOption.Enabled);

            return (CheckAdminStatusOk(retInfo));
        }

        private static bool DongleIdMatchesFilter(SafeNetDongle dongle, string dongleId)
        {
            // A null or empty id matches every dongle; otherwise a null dongle never matches.
            if (string.IsNullOrEmpty(dongleId))
                return true;

            var match = dongle != null && dongle.Id == dongleId;
            return match;
        }

        private static bool DongleNetworkTypeMatchesFilter(SafeNetDongle dongle, ESafeNetDongleTypeFilterOptions filter)
        {
            // Local and Network split on whether the type name contains pro in any case: a type
            // name ending in PRO counts as local, and any other counts as network. A null type
            // name throws.
            switch (filter)
            {
                case ESafeNetDongleTypeFilterOptions.All:
                    {
                        return true;
                    }
                case ESafeNetDongleTypeFilterOptions.Local:
                    {
                        return dongle.Typename.ToLower().Contains("pro");
                    }
                case ESafeNetDongleTypeFilterOptions.Network:
                    {
                        return !dongle.Typename.ToLower().Contains("pro");
                    }
                default:
                    throw new ArgumentException("Unsupported filter argument");
            }
        }

        private static bool DongleHardwareTypeMatchesFilter(SafeNetDongle dongle, bool filterHaspSoftwareLicense)
        {
            // The search is case-sensitive. With the option off every dongle passes; with it on,
            // only dongles whose configuration contains hasphl pass.
            var haspHlSource = dongle.Configuration.Contains("hasphl");

            if (filterHaspSoftwareLicense && !haspHlSource)
            {
                return false;
            }
            return true;
        }

        private static bool DongleFeaturesMatchesFilter(SafeNetDongle dongle, IEnumerable<string> featureIds)
        {
            // A null list means no restriction, and an empty list also passes because the loop has
            // nothing to test.
            if (featureIds == null)
                return true;

            var safeNetDongleFeatures = new List<string>();

            foreach (var fid in dongle.SafeNetFeatures)
            {
                safeNetDongleFeatures.Add(fid.FeatureId);
            }

            // Every requested id must be present. For example, requesting 1 and 5 against features
            // 1 and 2 fails on 5.
            foreach (string id in featureIds)
            {
                if (!safeNetDongleFeatures.Contains(id))
                    return false;
            }
            return true;
        }

#pragma warning disable 612
        private IEnumerable<SafeNetDongle> GetDonglesUsingHasp(SafeNetDongleFilterOptions filter = null)
#pragma warning restore 612
        {
            // The scope limits the query to HASP-HL keys and the format asks only for each key's
            // id, so fallback dongles carry no features.
            string scope = " <haspscope> <hasp type=\"HASP-HL\" /></haspscope>";
            string format = "<haspformat root=\"hasp_info\"><hasp><attribute name=\"id\" /></hasp></haspformat>";

            string info = null;
            var status = Hasp.GetInfo(scope, format, SafeNetWrapper.DongleVendorCode, ref info);

            // A local communication error throws a communication exception; any other non-OK
            // status is treated as no dongle connected.
            if (status == HaspStatus.LocalCommErr)
            {
                throw new SafeNetDongleCommunicationException();
            }

            if (!CheckStatus(status))
            {
                throw new SafeNetDongleNoDongleConnectedException();
            }

            // The filter must not be null here, since its Id is read during translation.
            var dongles = TranslteInfoToIds(info, filter);
            return dongles;
        }

        private IEnumerable<SafeNetDongle> CreateDongles(SafeNetDongleFilterOptions filter)
        {
            string info = String.Empty;

            var safeNetStatusCode = GetDongleKeys(ref info);

            var donglesfound = new List<SafeNetDongle>();
            _logger.DebugFormat("GetDongleKeys() return status: {0} ", safeNetStatusCode);
            _logger.InfoFormat("Dongles found xml: {0}", info);

            // The checks run in order: a communication error throws, empty results give an empty
            // array, and a missing manager falls back to the Hasp API unless only network dongles
            // are wanted. Any other non-OK status also yields an empty array.
            if (safeNetStatusCode == ESafeNetStatusCode.LocalNetWorkError)
            {
                throw new SafeNetDongleCommunicationException();
            }

            if (safeNetStatusCode == ESafeNetStatusCode.ScopeResultsEmpty)
            {
                return donglesfound.ToArray();
            }

            if (safeNetStatusCode == ESafeNetStatusCode.LmNotFound && filter.DongleTypes != ESafeNetDongleTypeFilterOptions.Network)
            {
                _logger.Debug("Local SafeNet agent not found, using fallback.");

#pragma warning disable 612
                return GetDonglesUsingHasp(filter);
#pragma warning restore 612
            }

            if (safeNetStatusCode != ESafeNetStatusCode.StatusOk)
            {
                return donglesfound.ToArray();
            }

            // Only a StatusOk reply reaches this point; malformed XML throws from Parse.
            var xmlDocument = XDocument.Parse(info, LoadOptions.None);
            var xAdminResponse = xmlDocument.Element("admin_response");
            if (xAdminResponse == null)
                throw new Exception("Missing element 'admin_response'");

            var xDongles = xAdminResponse.Elements("hasp");
            if (xDongles == null)
                throw new Exception("Missing element 'hasp'");

            foreach (var xHasp in xDongles)
            {
                var dongle = ConvertToSafeNetDongle(xHasp);

                var match = false;
                var stop = false;

                // With an id filter, the type, hardware and feature filters are ignored and
                // features are not loaded. The loop then stops at the first dongle with that id.
                if (!string.IsNullOrEmpty(filter.Id))
                {
                    if (DongleIdMatchesFilter(dongle, filter.Id))
                    {
                        match = true;
                        stop = true;
                    }
                }
                else
                {
                    if (!DongleNetworkTypeMatchesFilter(dongle, filter.DongleTypes))
                        continue;

                    if (!DongleHardwareTypeMatchesFilter(dongle, filter.FilterHaspSoftwareLicense))
                        continue;

                    // Features are loaded only for dongles that passed the type and hardware
                    // checks, and before the feature filter reads them.
                    dongle.SetFeatures();

                    // Passes unless feature filtering is on and a requested id is missing; with
                    // FilterByFeatureId off, FeatureIds is ignored.
                    if (!(filter.FilterByFeatureId && !DongleFeaturesMatchesFilter(dongle, filter.FeatureIds)))
                    {
                        match = true;
                    }
                }

                if (!match)
                    continue;

                _logger.DebugFormat("adding Valid dongle to list: dongle id: {0}", dongle.Id);
                donglesfound.Add(dongle);

                if (stop)
                    break;
            }

            return donglesfound.ToArray();
        }

        private static SafeNetDongle ConvertToSafeNetDongle(XElement xHasp)
        {
            // This empty dongle is what returns when the hasp element has no children. Otherwise
            // the whole element is deserialized on each pass and given an empty feature list.
            var dongle = new SafeNetDongle(null, null);

            foreach (var element in xHasp.Elements())
            {
                var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(SafeNetDongle));
                dongle = (SafeNetDongle)serializer.ReadObject(xHasp.CreateReader());
                dongle.SafeNetFeatures = new List<SafeNetFeature>();
            }

            return dongle;
        }

        internal static ESafeNetStatusCode ConvertToESafeNetStatusCodes (HaspStatus status)
        {
            // Maps by integer value: a status is cast only when an ESafeNetStatusCode member
            // shares that number; otherwise it becomes UnknownStatus.
            if (Enum.IsDefined(typeof (ESafeNetStatusCode), (int) status))
                return (ESafeNetStatusCode) status;

            return ESafeNetStatusCode.UnknownStatus;
        }

        internal static ESafeNetStatusCode ConvertToESafeNetStatusCodes(Sentinel.AdminStatus status)
        {
            if (Enum.IsDefined(typeof(ESafeNetStatusCode), (int)status))
                return (ESafeNetStatusCode)status;

            return ESafeNetStatusCode.UnknownStatus;
        }

        internal static bool CheckStatus(HaspStatus status)
        {
            if (status != HaspStatus.StatusOk)
                return false;
            return true;
        }

        internal static bool CheckStatus(ESafeNetStatusCode status)
        {
            if (status != ESafeNetStatusCode.StatusOk)
                return false;
            return true;
        }

        private static ESafeNetStatusCode GetDongleKeys(ref string info)
        {
            // Uses the admin scope and key-list format from Resources; info receives the XML that
            // CreateDongles parses.
            var retStat = _adminApi.adminGet(Resources.GetAdminScope, Resources.GetKeysXml, ref info);

            return ConvertToESafeNetStatusCodes(retStat);
        }

        internal static ESafeNetStatusCode GetDongleFeatures(SafeNetDongle dongle, out string featuresInfo)
        {
            featuresInfo = null;

            // The dongle id fills the scope template from Resources, which limits the query to
            // that dongle's features.
            var scope = string.Format(Resources.GetFeaturesScope, dongle.Id);

            var retStat = _adminApi.adminGet(scope, Resources.GetFeaturesXml, ref featuresInfo);

            return ConvertToESafeNetStatusCodes(retStat);
        }

        private static bool SetBroadCastSearch(ESafeNetBroadCastOption broadCastOption)
        {
            // The option's integer value goes into the broadcastsearch element.
            string cmd = @"<config>"
                         + @"   <broadcastsearch>" + (int)broadCastOption + @"</broadcastsearch>"
                         + @"</config>";

            string retInfo = null;

            _adminApi.adminSet(cmd, ref retInfo);

            return CheckAdminStatusOk(retInfo);
        }

        private static bool CheckAdminStatusOk(string retStat)
        {
            // Reads the reply as text: null or empty counts as failure, and success means the OK
            // status name appears anywhere in it.
            if (string.IsNullOrEmpty(retStat))
                return false;
            if (retStat.Contains("SNTL_ADMIN_STATUS_OK"))
                return true;

            return false;
        }

        private IEnumerable<SafeNetDongle> TranslteInfoToIds(string info, SafeNetDongleFilterOptions filter)
        {
            var ids = new List<SafeNetDongle>();
            var xml = XDocument.Parse(info);
            var elements = xml.Descendants("hasp");
            foreach (var element in elements)
            {
                var element1 = element;
                var idAttribute = element1.Attribute("id");
                if (idAttribute != null)
                {
                    // When a filter id is set, other ids are skipped, and elements without an id
                    // attribute are ignored; each kept dongle is marked local with an empty
                    // feature list.
                    if (!string.IsNullOrEmpty(filter.Id) && idAttribute.Value != filter.Id)
                        continue;
                    var dongle = new SafeNetDongle(idAttribute.Value, null);
                    dongle.SafeNetFeatures = new List<SafeNetFeature>();
                    dongle.IsLocal = true;
                    ids.Add(dongle);
                }
            }
            return ids;
        }
    }
}
