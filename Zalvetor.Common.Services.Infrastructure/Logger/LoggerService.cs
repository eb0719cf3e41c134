using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Zalvetor.Logger
{
    /// <summary>
    /// Writes the program's log file, one line a message, in the user's local application data.
    /// </summary>
    public static class LoggerService
    {
        private static readonly object _sync = new object();
        /// <summary>
        /// Used by the static Write methods, so their lines carry the source name App.
        /// </summary>
        private static readonly ILogger _default = new FileLogger("App");

        /// <summary>
        /// The log file's path; its folder holds the program's logs.
        /// </summary>
        public static string LogPath { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zalvetor", "Logs",
            (Assembly.GetEntryAssembly()?.GetName().Name ?? "Zalvetor") + ".log");

        /// <summary>
        /// Each call makes a new logger. All loggers share one file and one lock, so callers need
        /// not cache them.
        /// </summary>
        public static ILogger GetLogger(string name)
        {
            return new FileLogger(name);
        }

        public static void WriteDebug(string format, params object[] args) { _default.WriteDebug(format, args); }
        public static void WriteInfo(string format, params object[] args) { _default.WriteInfo(format, args); }
        public static void WriteWarning(string format, params object[] args) { _default.WriteWarning(format, args); }
        public static void WriteError(string format, params object[] args) { _default.WriteError(format, args); }
        public static void WriteError(Exception exception) { _default.WriteError(exception); }
        public static void WriteFatal(string format, params object[] args) { _default.WriteFatal(format, args); }
        public static void WriteFatal(Exception exception) { _default.WriteFatal(exception); }

        /// <summary>
        /// A format string that does not match its arguments throws FormatException to the caller.
        /// Only file errors are swallowed.
        /// </summary>
        private static void Write(string name, string level, string format, object[] args)
        {
            // A message given without arguments is written as it is, braces included.
            var message = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            // Each line holds local time to milliseconds, then the managed thread id in brackets,
            // then level, name and message, as in "[7] WARN App: text" after the time.
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}: {4}{5}",
                DateTime.Now, System.Threading.Thread.CurrentThread.ManagedThreadId, level, name, message, Environment.NewLine);
            // Serializes appends within this process, so lines from different threads do not
            // interleave.
            lock (_sync)
            {
                try
                {
                    // Created on every write, so a log folder deleted while the program runs is
                    // made again.
                    Directory.CreateDirectory(Path.GetDirectoryName(LogPath));
                    File.AppendAllText(LogPath, line);
                }
                catch (IOException)
                {
                    // Logging never stops the program.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        private sealed class FileLogger : ILogger
        {
            private readonly string _name;

            public FileLogger(string name) { _name = name; }

            public void WriteDebug(string format, params object[] args) { Write(_name, "DEBUG", format, args); }
            public void WriteInfo(string format, params object[] args) { Write(_name, "INFO", format, args); }
            public void WriteWarning(string format, params object[] args) { Write(_name, "WARN", format, args); }
            public void WriteError(string format, params object[] args) { Write(_name, "ERROR", format, args); }
            /// <summary>
            /// Passing the exception as an argument keeps braces in its text from being read as
            /// format items.
            /// </summary>
            public void WriteError(Exception exception) { Write(_name, "ERROR", "{0}", new object[] { exception }); }
            public void WriteFatal(string format, params object[] args) { Write(_name, "FATAL", format, args); }
            public void WriteFatal(Exception exception) { Write(_name, "FATAL", "{0}", new object[] { exception }); }
        }
    }
}
