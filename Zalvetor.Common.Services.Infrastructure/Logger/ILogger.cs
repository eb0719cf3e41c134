using System;

namespace Zalvetor.Logger
{
    /// <summary>
    /// Writes messages of one named source to the log file.
    /// </summary>
    public interface ILogger
    {
        void WriteDebug(string format, params object[] args);
        void WriteInfo(string format, params object[] args);
        void WriteWarning(string format, params object[] args);
        void WriteError(string format, params object[] args);
        void WriteError(Exception exception);
        void WriteFatal(string format, params object[] args);
        void WriteFatal(Exception exception);
    }
}
