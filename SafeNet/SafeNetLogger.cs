using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
namespace SafeNet
{

	public class SafeNetLogger : ISafeNetLogger
	{
		private readonly object _lockObject = new object();
		private static readonly SafeNetLogger LoggerInstance = new SafeNetLogger();
		private StreamWriter _file;
		private const string SafeNetProgramDataFolderPath = @"\SafeNet\";
		private const string LogFileName = "cm_hasp_log.txt";

		public SafeNetLogger()
		{
			try
			{
				if (_file == null)
				{
					string commonAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
					string logFolderPath = commonAppDataPath + SafeNetProgramDataFolderPath;
					if (!Directory.Exists(logFolderPath))
						Directory.CreateDirectory(logFolderPath);
					string path = Path.Combine(logFolderPath, LogFileName);
					_file = new StreamWriter(path, true);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(String.Format("Failed while creating file, Message: {0}{1} StackTrace: {2}", e.Message, Environment.NewLine,e.StackTrace));
			}
		}

		public static ISafeNetLogger Log { get { return LoggerInstance; } }

		private void LogMessage(string message, string level)
		{
			lock (_lockObject)
			{
				if (_file != null)
				{
					_file.WriteLine(string.Format("[{0}] {1}: {2} {3} ThreadId[{4}] ", DateTime.Now.ToString("dd-MM_HH:mm:ss.fff"), level,
					                              message, Environment.NewLine, Thread.CurrentThread.ManagedThreadId));
					_file.Flush();
				}
			}
		}

		public void Info(string message)
		{
			LogMessage(message, "I");
		}
		public void InfoGrid(string message)
		{
			LogMessage(message, "IG");
		}

		public void Info(string message, Exception exception)
		{
			LogMessage(message + exception + " " + exception.StackTrace, "I");
		}

		public void InfoFormat(string format)
		{
			LogMessage(format, "I");
		}

		public void InfoFormat(string format, params object[] args)
		{
			string message = format;
			if (args.Length > 0)
				message = string.Format(format, args);
			LogMessage(message, "I");
		}

		public void Debug(string message)
		{
			LogMessage(message, "D");
#if DEBUG
			if (DevelopmentHelpers.LogDebug)
			{
				System.Diagnostics.Debug.WriteLine("D/" + message);
			}
#endif

		}

		public void Debug(string message, Exception exception)
		{
			LogMessage(message + exception + " " + exception.StackTrace, "D");
		}

		public void DebugFormat(string format)
		{
			LogMessage(format, "D");
		}

		public void DebugFormat(string format, params object[] args)
		{
			string message = format;
			if (args.Length > 0)
				message = string.Format(format, args);
			LogMessage(message, "D");
		}

		public void Error(string message)
		{
			LogMessage(message, "E");
		}

		public void Error(string message, Exception exception)
		{
			LogMessage(message + exception + " " + exception.StackTrace, "E");
		}

		public void ErrorFormat(string format)
		{
			LogMessage(format, "E");
		}

		public void ErrorFormat(string format, params object[] args)
		{
			string message = format;
			if (args.Length > 0)
				message = string.Format(format, args);
			LogMessage(message, "E");
		}
	}
}
