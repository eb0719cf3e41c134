using System;

namespace LorroTix.Utilities
{
    /// <summary>
    /// Operating system version utilities.
    /// </summary>
    public static class OsUtils
    {
        /// <summary>
        /// Windows 8 reports NT version 6.2. Compare with Environment.OSVersion.Version &gt;= this
        /// value.
        /// </summary>
        private static readonly Version  _windows8MinVersion    = new Version("6.2.0.0");

        /// <summary>
        /// Minimal version for supported Windows 8/RT devices.
        /// </summary>
        public static Version Windows8MinVersion
        {
            get
            {
                return _windows8MinVersion;
            }
        }
    }
}
