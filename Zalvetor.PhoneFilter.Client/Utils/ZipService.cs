using System;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Zalvetor.Common.Services.Interfaces;

namespace Zalvetor.PhoneFilter.Client.Utils
{
    /// <summary>
    /// Zips the files of a folder, its subfolders included, with SharpZipLib. Entry names are the
    /// paths relative to the folder; Store writes them uncompressed (level 0).
    /// </summary>
    public class ZipService : IZipService
    {
        public event ZipProgressHandler Progress;

        public event ZipFinish Finish;

        public void Store(string directory, string output)
        {
            Zip(directory, CancellationToken.None, output, 0);
        }

        public void Store(string directory, CancellationToken cancelToken, string output)
        {
            Zip(directory, cancelToken, output, 0);
        }

        public void Store(string directory, CancellationToken cancelToken, IZipFile zipFile)
        {
            // For an empty folder, no Progress is raised, Finish still fires and the archive has
            // no entries.
            var files = Directory.GetFiles(directory, "*", SearchOption.AllDirectories);
            // Trimming and re-adding the separator leaves exactly one at the end, so Substring
            // removes it. For example, folder "C:\logs\" and file "C:\logs\a\b.txt" give entry
            // "a/b.txt".
            var root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

            for (var i = 0; i < files.Length; i++)
            {
                // Cancellation is checked only between files. Entries already written stay in the
                // archive.
                if (cancelToken.IsCancellationRequested)
                    break;

                var file = new FileInfo(files[i]);
                var entryName = file.FullName.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/');
                using (var source = file.OpenRead())
                {
                    // The returned stream is the archive stream itself. It is not disposed here,
                    // because that would close the whole archive; CloseEntry ends the entry
                    // instead.
                    source.CopyTo(zipFile.OpenEntry(entryName, file.Length, file.LastWriteTime));
                }
                zipFile.CloseEntry();

                // Integer percent, e.g. after 3 of 8 files this reports 37.
                if (Progress != null)
                    Progress((i + 1) * 100 / files.Length);
            }

            // Raised on both completion and cancellation; the argument is true when cancelled.
            if (Finish != null)
                Finish(cancelToken.IsCancellationRequested);
        }

        public void Zip(string directory, string output, int level = 9)
        {
            Zip(directory, CancellationToken.None, output, level);
        }

        public void Zip(string directory, CancellationToken cancelToken, string output, int level = 9)
        {
            var zipFile = CreateZipFile(output, level);
            try
            {
                Store(directory, cancelToken, zipFile);
            }
            finally
            {
                // Closed in finally so the output file is released even if Store throws.
                zipFile.Close();
            }
        }

        public IZipFile CreateZipFile(string path, int level = 9)
        {
            return new SharpZipFile(path, level);
        }

        /// <summary>
        /// An archive file written through a ZipOutputStream.
        /// </summary>
        private class SharpZipFile : IZipFile
        {
            private readonly ZipOutputStream _stream;

            public SharpZipFile(string path, int level)
            {
                // File.Create replaces any existing file at path.
                _stream = new ZipOutputStream(File.Create(path));
                _stream.SetLevel(level);
            }

            public Stream OpenEntry(string path, long size, DateTime dateTime)
            {
                _stream.PutNextEntry(new ZipEntry(ZipEntry.CleanName(path)) { Size = size, DateTime = dateTime });
                return _stream;
            }

            public void CloseEntry()
            {
                _stream.CloseEntry();
            }

            public void Close()
            {
                _stream.Close();
            }
        }
    }
}
