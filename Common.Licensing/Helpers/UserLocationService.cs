/*
 * Asks Windows, through kernel32 P/Invoke, for the friendly name of the user's home nation.
 * GetUserGeoID picks the nation GEOID and GetUserDefaultLCID supplies the display language.
 * GetGeoInfo then writes the name into a 50-character buffer, which becomes the returned string.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Common.Licensing.Helpers
{
    /// <summary>
    /// Helps to get friendly name of geo location
    /// </summary>
    static class UserLocationService
    {
        /// <summary>
        /// Values match the Win32 GEOCLASS constants; only GEOCLASS_NATION is used.
        /// </summary>
        private enum SYSGEOCLASS
        {
            GEOCLASS_NATION = 16,
            GEOCLASS_REGION = 14
        }

        /// <summary>
        /// Values match the Win32 SYSGEOTYPE constants; only GEO_FRIENDLYNAME is used.
        /// </summary>
        private enum SYSGEOTYPE
        {
            GEO_NATION = 0x0001,
            GEO_LATITUDE = 0x0002,
            GEO_LONGITUDE = 0x0003,
            GEO_ISO2 = 0x0004,
            GEO_ISO3 = 0x0005,
            GEO_RFC1766 = 0x0006,
            GEO_LCID = 0x0007,
            GEO_FRIENDLYNAME = 0x0008,
            GEO_OFFICIALNAME = 0x0009,
            GEO_TIMEZONES = 0x000A,
            GEO_OFFICIALLANGUAGES = 0x000B
        }

        [DllImportAttribute("kernel32.dll", EntryPoint = "GetUserGeoID")]
        private static extern int GetUserGeoID(int geoId);

        [DllImportAttribute("kernel32.dll", EntryPoint = "GetGeoInfo")]
        private static extern int GetGeoInfo(int geoID,
                    int geoType,
                    System.Text.StringBuilder lpGeoData,
                    int cchData,
                    int langid);

        [DllImportAttribute("kernel32.dll", EntryPoint = "GetUserDefaultLCID")]
        private static extern int GetUserDefaultLCID();

        public static string GetUserLocationName()
        {
            int geoId = GetUserGeoID((int)SYSGEOCLASS.GEOCLASS_NATION);

            int uLcid = GetUserDefaultLCID();
            // Capacity is passed as cchData, so GetGeoInfo writes no more than 50 characters
            // including the terminator.
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(50);

            GetGeoInfo(geoId, (int)SYSGEOTYPE.GEO_FRIENDLYNAME,
                            buffer,
                            buffer.Capacity,
                            uLcid);
            return buffer.ToString();
        }
    }
}
