// Stand-in for the Sentinel admin API (namespace SafeNet.Sentinel), which no package registry
// serves. It holds only the members that SafeNet calls. No licence manager is ever reached:
// every call answers LmNotFound and leaves the reply text as it was.
using System;

namespace SafeNet.Sentinel
{
    /// <summary>
    /// Status values; numbers are those of SafeNet.ESafeNetStatusCode, which converts them by
    /// number.
    /// </summary>
    public enum AdminStatus
    {
        LmNotFound = 6002,
    }

    public class AdminApi
    {
        public AdminApi(string hostName, UInt16 port, string password)
        {
        }

        public AdminStatus connect()
        {
            return AdminStatus.LmNotFound;
        }

        public AdminStatus adminGet(string scope, string format, ref string info)
        {
            return AdminStatus.LmNotFound;
        }

        public AdminStatus adminSet(string action, ref string info)
        {
            return AdminStatus.LmNotFound;
        }
    }
}
