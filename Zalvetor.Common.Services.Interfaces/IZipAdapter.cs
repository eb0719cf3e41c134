using System;
using System.IO;
using System.Threading;

namespace Zalvetor.Common.Services.Interfaces
{
    /// <summary>
    /// Callback signatures for the zip service events; ZipFinish reports whether the run was
    /// cancelled.
    /// </summary>
    public delegate void ZipErrorHandler(Exception ex);

    public delegate void ZipFinish(bool isCanceled);

    public delegate void ZipProgressHandler(int progress);

    /// <summary>
    /// An archive written entry by entry: open an entry, write to its stream, close the entry, then
    /// close the file.
    /// </summary>
    public interface IZipFile
    {
        Stream OpenEntry(string path, long size, DateTime dateTime);

        void CloseEntry();

        void Close();
    }

    public interface IZipService
    {
        event ZipProgressHandler Progress;

        event ZipFinish Finish;

        void Store(string directory, string output);

        void Store(string directory, CancellationToken cancelToken, string output);

        void Store(string directory, CancellationToken cancelToken, IZipFile zipFile);

        /// <summary>
        /// The level defaults to 9 in every overload that takes one.
        /// </summary>
        void Zip(string directory, string output, int level = 9);

        void Zip(string directory, CancellationToken cancelToken, string output, int level = 9);

        IZipFile CreateZipFile(string path, int level = 9);
    }
}
