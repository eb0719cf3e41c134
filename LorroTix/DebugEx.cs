/*
 * Wrappers over Thread.Sleep whose calls the compiler drops unless the calling code is built with
 * DEBUG defined.
 */
using System;
using System.Diagnostics;
using System.Security;
using System.Threading;

namespace LorroTix
{
	public static class DebugEx
	{
		[Conditional("DEBUG")]
		public static void Sleep(int millisecondsTimeout)
		{
			Thread.Sleep(millisecondsTimeout);
		}

		[Conditional("DEBUG")]
		public static void Sleep(TimeSpan timeout)
		{
			Thread.Sleep(timeout);
		}
	}
}
