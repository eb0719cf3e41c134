/*
 * Enumerations shared by the dongle code: the dongle kind reported by SafeNetDongle.Type, the kind
 * filter in SafeNetDongleFilterOptions, and the status codes that Login returns and
 * SafeNetDongleException carries. ReadData and WriteData turn a failed HaspStatus into
 * ESafeNetStatusCode by name through Enum.Parse, so that lookup matches the names here, not the
 * numbers. A status name not defined here makes Enum.Parse throw ArgumentException.
 */
namespace SafeNet
{
	public enum ESafeNetBroadCastOption
	{
		Disabled = 0,
		Enabled = 1,
	}

	/// <summary>
	/// SafeNetDongle.Type yields Local when IsLocal is true and Network otherwise; no member has
	/// the value 0.
	/// </summary>
	public enum ESafeNetDongleType
	{
		Local = 1,
		Network = 2,
	}

	public enum ESafeNetDongleTypeFilterOptions
	{
		/// <summary>
		/// All is 0, so it is the enum's default and the value the parameterless
		/// SafeNetDongleFilterOptions constructor passes; Local and Network reuse the numbers of
		/// ESafeNetDongleType.
		/// </summary>
		All = 0,
		Local = 1,
		Network = 2,
	}

	public enum ESafeNetStatusCode
	{
		/// <summary>
		/// WriteData throws with this code when the dongle is not local.
		/// </summary>
		UnknownStatus = -1,
		StatusOk = 0,
		InvalidAddress = 1,
		InvalidFeature = 2,
		NotEnoughMemory = 3,
		TooManyOpenFeatures = 4,
		AccessDenied = 5,
		IncompatibleFeature = 6,
		/// <summary>
		/// HaspNotFound and ContainerNotFound both equal 7, so parsing either name gives the same
		/// value, and ToString on 7 may return either name.
		/// </summary>
		HaspNotFound = 7,
		ContainerNotFound = 7,
		BufferTooShort = 8,
		InvalidHandle = 9,
		InvalidFile = 10,
		DriverTooOld = 11,
		NoTime = 12,
		SystemError = 13,
		DriverNotFound = 14,
		InvalidFormat = 15,
		RequestNotSupported = 16,
		InvalidUpdateObject = 17,
		KeyIdNotFound = 18,
		InvalidUpdateData = 19,
		UpdateNotSupported = 20,
		InvalidUpdateCounter = 21,
		InvalidVendorCode = 22,
		EncryptionNotSupported = 23,
		InvalidTime = 24,
		NoBatteryPower = 25,
		UpdateNoAckSpace = 26,
		TerminalServiceDetected = 27,
		FeatureNotImplemented = 28,
		UnknownAlgorithm = 29,
		InvalidSignature = 30,
		FeatureNotFound = 31,
		NoLog = 32,
		LocalCommErr = 33,
		UnknownVcode = 34,
		InvalidXmlSpec = 35,
		InvalidXmlScope = 36,
		TooManyKeys = 37,
		TooManyUsers = 38,
		BrokenSession = 39,
		RemoteCommErr = 40,
		FeatureExpired = 41,
		TooOldLM = 42,
		DeviceError = 43,
		UpdateBlocked = 44,
		TimeError = 45,
		SecureChannelError = 46,
		CorruptStorage = 47,
		VendorLibNotFound = 48,
		InvalidVendorLib = 49,
		EmptyScopeResults = 50,
		VMDetected = 51,
		HardwareModified = 52,
		UserDenied = 53,
		UpdateTooOld = 54,
		UpdateTooNew = 55,
		VendorlibOld = 56,
		UploadError = 57,
		InvalidRecipient = 58,
		InvalidDetachAction = 59,
		TooManyProducts = 60,
		InvalidProduct = 61,
		UnknownRecipient = 62,
		InvalidDuration = 63,
		CloneDetected = 64,
		UpdateAlreadyAdded = 65,
		HaspInactive = 66,
		NoDetachableFeature = 67,
		TooManyHosts = 68,
		RehostNotAllowed = 69,
		LicenseRehosted = 70,
		RehostAlreadyApplied = 71,
		CannotReadFile = 72,
		ExtensionNotAllowed = 73,
		DetachDisabled = 74,
		RehostDisabled = 75,
		DetachedLicenseFound = 76,
		RecipientOldLm = 77,
		SecureStoreIdMismatch = 78,
		NoApiDylib = 400,
		InvApiDylib = 401,
		/// <summary>
		/// ParseFeatures throws with this code when the feature XML has no admin_response root.
		/// </summary>
		InvalidObject = 500,
		InvalidParameter = 501,
		AlreadyLoggedIn = 502,
		AlreadyLoggedOut = 503,
		OperationFailed = 525,
		NoExtensionBlock = 600,
		InvalidPortType = 650,
		InvalidPort = 651,
		HaspDotNetDllBroken = 652,
		NotImplemented = 698,
		InternalError = 699,
		InvalidContext = 6001,
		LmNotFound = 6002,
		LmTooOld = 6003,
		BadParameters = 6004,
		LocalNetWorkError = 6005,
		CannotReadAdminFile = 6006,
		ScopeError = 6007,
		PasswordRequired = 6008,
		CannotSetPassword = 6009,
		UpdateError = 6010,
		LocalOnly = 6011,
		BadValue = 6012,
		ReadOnly = 6013,
		ElementUndefined = 6014,
		InvalidPointer = 6015,
		NoIntegratedLm = 6016,
		ResultTooBig = 6017,
		ScopeResultsEmpty = 6019,
		InvalidAdminVendorCode = 6022,
		UnknownVendorCode = 6034,
		ConnectMissing = 6051,
		DotNetDllBroken = 6052,
	}
}
