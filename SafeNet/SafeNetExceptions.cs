using System;

namespace SafeNet
{
	/// <summary>
	/// Raised by the dongle wrapper; carries the status code that made the call fail.
	/// </summary>
	public class SafeNetDongleException : Exception
	{
		/// <summary>
		/// Callers can branch on this value instead of parsing the message.
		/// </summary>
		public ESafeNetStatusCode StatusCode { get; private set; }

		public SafeNetDongleException(ESafeNetStatusCode statusCode)
			: this(statusCode, "SafeNet dongle call failed with status " + statusCode) { }

		public SafeNetDongleException(ESafeNetStatusCode statusCode, string message)
			: base(message)
		{
			StatusCode = statusCode;
		}
	}

	public class SafeNetDongleCommunicationException : SafeNetDongleException
	{
		public SafeNetDongleCommunicationException()
			: base(ESafeNetStatusCode.UnknownStatus, "Communication with the SafeNet dongle runtime failed") { }
	}

	public class SafeNetDongleNoDongleConnectedException : SafeNetDongleException
	{
		public SafeNetDongleNoDongleConnectedException()
			: base(ESafeNetStatusCode.HaspNotFound, "No SafeNet dongle is connected") { }
	}

	public class SafeNetDongleDongleAlreadyLoggedInException : SafeNetDongleException
	{
		public SafeNetDongleDongleAlreadyLoggedInException()
			: base(ESafeNetStatusCode.AlreadyLoggedIn, "The SafeNet dongle is already logged in") { }
	}

	public class SafeNetDongleDongleNotLoggedInException : SafeNetDongleException
	{
		/// <summary>
		/// UnknownStatus is shared with the communication, license and network-write errors, so
		/// only the exception type tells them apart.
		/// </summary>
		public SafeNetDongleDongleNotLoggedInException()
			: base(ESafeNetStatusCode.UnknownStatus, "The SafeNet dongle is not logged in") { }
	}

	public class SafeNetDongleLicenseInvalidException : SafeNetDongleException
	{
		public SafeNetDongleLicenseInvalidException(string message)
			: base(ESafeNetStatusCode.UnknownStatus, message) { }
	}
}
