using System;
using System.Threading;

namespace SafeNet
{
	/// <summary>
	/// Creating a Singleton class for global lock
	/// </summary>
	class SafeNetDongleLock
	{
		private SafeNetDongleLock() { }

		private static readonly object Mylock = new object();
		public static object DongleLock { get { return Mylock; } }

		public static void ExecuteLocked(Action action)
		{
			lock (Mylock)
			{
				action();
			}
		}
		public static void TryExecuteLocked(TimeSpan timeout,  Action action, Action onTimeout)
		{
#if DEBUG
			var spam = new SpamProtection(TimeSpan.FromSeconds(1));
			while (DevelopmentHelpers.PauseProcessing
				&& spam.CanExecute())
			{
				//somebody is connecting with PauseProcessing
				Thread.Sleep(500);
			}
#endif
			if (Monitor.TryEnter(Mylock, timeout))
			{
				try
				{
					action();
				}
				finally
				{
					Monitor.Exit(Mylock);
				}
			}
			else
			{
				if (onTimeout != null)
				{
					onTimeout();
				}
			}
		}
	}
}
