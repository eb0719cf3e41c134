namespace Common.Licensing.LicenseStructures
{
    /// <summary>
    /// Outcome of V4Licensing.VerifyAndBuildLicenses; only OK means the licences were built.
    /// </summary>
    internal enum V4LicensingReturnValue
    {
        OK = 0,
        NotSupportedLicenseVersion,
        InvalidSignature,
        InvalidDeviceID,
        InvalidLicenseFormat
    }
}
