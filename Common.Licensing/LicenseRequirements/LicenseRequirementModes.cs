namespace Common.Licensing.LicenseRequirements
{
    /// <summary>
    /// How the items of a requirements collection combine: all must be met, or any one.
    /// </summary>
    internal enum LicenseRequirementMode
    {
        AND,
        OR
    }

    /// <summary>
    /// Whether a requirement ends with the licence's date (Expires) or stays met once licensed.
    /// </summary>
    internal enum LicenseRequirementExpirationMode
    {
        None,
        Expires
    }
}
