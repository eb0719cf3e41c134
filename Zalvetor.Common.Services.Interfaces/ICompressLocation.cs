using System.Collections.Generic;

namespace Zalvetor.Common.Services.Interfaces
{
    /// <summary>
    /// One source of log files to gather; SaveLogFiles takes a list of these.
    /// </summary>
    public interface ICompressLocation
    {
        /// <summary>
        /// Full Path To Directory
        /// </summary>
        string Directory { get; }

        /// <summary>
        /// Extra Files to include in logs
        /// </summary>
        IList<string> ExtraFiles { get; }

        /// <summary>
        /// Application Name
        /// </summary>
        string ApplicationName { get; }

        /// <summary>
        /// Log Folder Pattern
        /// </summary>
        string FolderPattern { get; }
    }
}
