namespace Common.Licensing
{
    /// <summary>
    /// How a licence stands against one requirement: it meets it, it met it until its date, or it
    /// does not meet it.
    /// </summary>
    internal enum LicenseMeetsRequirementsStatus
    {
        NotValid,
        Valid,
        Expired
    }
}
