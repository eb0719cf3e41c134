/*
 * Holds one shared logger, created once under the name "Lic", for the licensing code.
 */
using Zalvetor.Logger;

namespace Common.Licensing
{
    internal static class LogService
    {
        private static readonly ILogger _logger = LoggerService.GetLogger("Lic");

        public static ILogger Instance => _logger;
    }
}
