using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;
using SafeNet;
using Xunit;

namespace Security.Tests.SafeNet
{
    public class SafeNetWrapperTests
    {
        // Takes over only DebugFormat, where the wrapper reports the admin statuses.
        private class StatusLogger : SafeNetLoggerStub, ISafeNetLogger
        {
            public readonly List<object> Arguments = new List<object>();

            /// <summary>
            /// The class lists ISafeNetLogger again, so the interface maps DebugFormat to this new
            /// method. Calls through the interface land here, not in the stub's method.
            /// </summary>
            public new void DebugFormat(string format, params object[] args)
            {
                Arguments.AddRange(args);
            }
        }

        [Fact]
        public void NoLicenceManagerGivesNoNetworkDongleAndNoLocalDongle()
        {
            var logger = new StatusLogger();
            var wrapper = new SafeNetWrapper(logger, new SafeNetNetworkConfiguration());

            Assert.False(wrapper.OpenConnection());
            Assert.Empty(wrapper.GetDongles(new SafeNetDongleFilterOptions { DongleTypes = ESafeNetDongleTypeFilterOptions.Network }));
            // The status arrives only as a format argument.
            Assert.Contains(ESafeNetStatusCode.LmNotFound, logger.Arguments);
            // Local keys fall back to the key runtime, which finds none either.
            Assert.Throws<SafeNetDongleNoDongleConnectedException>(() => wrapper.GetDongles());
            Assert.False(SafeNetWrapper.SetSpecificServer("server"));
        }

        [Fact]
        public void LogInWithNoKeyFailsAndTheLicenceDataStaysOutOfReach()
        {
            var hasp = XElement.Parse("<hasp><vendorid>1</vendorid><haspid>42</haspid><typename>HASP HL Pro</typename>"
                + "<islocal>true</islocal><localname>pc</localname><local>1</local><firmware>3.25</firmware><loginlimit>1</loginlimit>"
                + "<disabled>false</disabled><hostname>pc</hostname><configuration>hasphl</configuration></hasp>");
            // Deserialized from the listing XML, so a dongle object exists with no key present.
            var dongle = (SafeNetDongle)new DataContractSerializer(typeof(SafeNetDongle)).ReadObject(hasp.CreateReader());

            // Login reports the status instead of throwing.
            Assert.Equal(ESafeNetStatusCode.HaspNotFound, dongle.Login(new SafeNetFeature("0")));
            Assert.False(dongle.IsLoggedIn);
            // Reads and writes are refused until a login succeeds.
            Assert.Throws<SafeNetDongleDongleNotLoggedInException>(() => dongle.ReadData());
            Assert.Throws<SafeNetDongleDongleNotLoggedInException>(() => dongle.WriteData(new byte[112]));
        }
    }
}
