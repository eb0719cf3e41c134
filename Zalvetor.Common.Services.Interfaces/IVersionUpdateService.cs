using Zalvetor.Common.Services.Infrastructure.Enums;

namespace Zalvetor.Common.Services.Interfaces
{
    /// <summary>
    /// Starts an update check for one licensed product against the given url.
    /// </summary>
    public interface IVersionUpdateService
    {
        void Start(LicenseProduct product, string productTitle, string url);

        bool IsLicenseValid { get; }
    }
}
