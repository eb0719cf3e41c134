using System.Reflection;

namespace Zalvetor.Common.Services.Interfaces
{
    /// <summary>
    /// Read-only facts about the running application and the folders it uses.
    /// </summary>
    public interface IApplicationService
    {
        string Copyright { get; }

        string Title { get; }

        string ProductName { get; }

        string Company { get; }

        System.Version Version { get; }

        string RunPath { get; }

        Assembly EntryAssembly { get; }

        bool IsDesignMode { get; }

        bool Is64Bit { get; }

        /// <summary>
        /// Folder whose path is passed to ILicenseService.Initialize.
        /// </summary>
        string LicensingPath { get; }

        string ApplicationDataPath { get; }

        string PublicApplicationDataPath { get; }

        string ProgramFilesDir { get; }
    }
}
