#if DEBUG
using System;

namespace SafeNet
{
	/// <summary>
	/// Lets an action through at most once per interval.
	/// </summary>
	internal class SpamProtection
	{
		private readonly TimeSpan _interval;
		private DateTime _lastExecution = DateTime.MinValue;

		public SpamProtection(TimeSpan interval)
		{
			_interval = interval;
		}

		public bool CanExecute()
		{
			var now = DateTime.UtcNow;
			if (now - _lastExecution < _interval)
				return false;
			_lastExecution = now;
			return true;
		}
	}
}
#endif
