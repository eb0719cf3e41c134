/*
 * Declares the logging contract that SafeNetLogger implements, with Info, Debug and Error levels
 * that each accept a plain message, a message with an exception, or a format string with optional
 * arguments.
 */
using System;

namespace SafeNet
{
	public interface ISafeNetLogger
	{
		void Info(string message);
		void Info(string message, Exception exception);
		void InfoFormat(string format);
		void InfoFormat(string format, params object[] args);
		void Debug(string message);
		void Debug(string message, Exception exception);
		void DebugFormat(string format);
		void DebugFormat(string format, params object[] args);
		void Error(string message);
		void Error(string message, Exception exception);
		void ErrorFormat(string format);
		void ErrorFormat(string format, params object[] args);
	}
}
