/*
 * Implements ISafeNetLogger with bodies that do nothing, so every message, format string, argument
 * and exception passed in is discarded. SafeNetWrapper falls back to it when built without a
 * logger, which lets its logging calls run unchanged with no output.
 */
using System.Diagnostics;
using System;

namespace SafeNet
{
    public class SafeNetLoggerStub : ISafeNetLogger
    {
        // Informational logging

        public void Info(string message) { }

        public void Info(string message, Exception exception) { }

        public void InfoFormat(string format) { }

        public void InfoFormat(string format, params object[] args) { }

        // Debug

        public void Debug(string message) { }

        public void Debug(string message, Exception exception) { }

        public void DebugFormat(string format) { }

        public void DebugFormat(string format, params object[] args) { }

        // Error

        public void Error(string message) { }

        public void Error(string message, Exception exception) { }

        public void ErrorFormat(string format) { }

        public void ErrorFormat(string format, params object[] args) { }
    }
}
