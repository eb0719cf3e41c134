using System.Collections.Generic;

namespace Zalvetor.Common.Services.Interfaces
{
    /// <summary>
    /// Gathers log folders and files into an archive and can add a system-info report.
    /// </summary>
    public interface ILogCompressService
    {
        /// <summary>
        /// Using locations, this function will extract the directory and files and create a zip archive.
        /// If you want to include system info, just set includeSystemInfo to true. (this will also call ExtractInfoToFile function).
        /// In addition, this function returns the output directory so you can do whatever you want with the output files.
        /// </summary>
        string SaveLogFiles(IEnumerable<ICompressLocation> locations, bool includeSystemInfo = false, bool openLocationWhenDone = false);

        /// <summary>
        /// This function extract all system-related info and save it to the file you sent in the outputFile parameter.
        /// This function will return "true" when it will succeed.
        /// </summary>
        bool ExtractInfoToFile(string destinationDirectory, string outputFile = "SystemInfo.NFO");
    }
}
