using System;

namespace Common.Licensing.License.Features
{
    /// <summary>
    /// Feature bits of a licence for any product without a language-pack enum of its own.
    /// </summary>
    [Flags]
    public enum PAFeatures
    {
        None = 0,
        PA_BlackBerry = 1,
        PA_CHINEX = 2,
        PA_iOS_Physical = 4,
        PA_PhysicalPlugins = 8,
        PA_PhysicalFunctionality = 16,
        PA_GPS = 32
    }
}
