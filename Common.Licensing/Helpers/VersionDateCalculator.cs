using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Common.Licensing.Helpers
{
    internal static class VersionDateCalculator
    {
        /// <summary>
        /// The date these bits were built, stamped into the assembly's VersionDate metadata when it
        /// is compiled.
        /// </summary>
        internal static DateTime GetVersionDate()
        {
            var versionDate = typeof(VersionDateCalculator).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .First(a => a.Key == "VersionDate").Value;
            return DateTime.ParseExact(versionDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
