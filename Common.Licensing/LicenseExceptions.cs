using System;

namespace Common.Licensing
{
    /// <summary>
    /// Indicates a License parsing error
    /// </summary>
    class LicenseFileFormatException : Exception
    {
        public LicenseFileFormatException()
            : base()
        { }
    }

    /// <summary>
    /// Indicates a mismatch between the license deviceId and the machine deviceId
    /// </summary>
    class LicenseDeviceIDMismatchException : Exception
    {
        public LicenseDeviceIDMismatchException()
            : base()
        { }
    }

    /// <summary>
    /// These exception types carry no message or data. The failure is identified by the type alone.
    /// </summary>
    class LicenseDongleFailureException : Exception
    {
        public LicenseDongleFailureException()
            : base()
        { }
    }

    /// <summary>
    /// This is the only public type here, so it can be caught outside this assembly.
    /// </summary>
    public class LicenseRegistryFailureException : Exception
    {
        public LicenseRegistryFailureException()
            : base()
        { }
    }

    class LicenseInvalidActivationCodeException : Exception
    {
        public LicenseInvalidActivationCodeException()
            : base()
        { }
    }
}
