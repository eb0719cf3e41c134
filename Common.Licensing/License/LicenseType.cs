namespace Common.Licensing.License
{
    /// <summary>
    /// Kind of licence, held in the low four bits of a V4 record's third byte.
    /// Permanent never expires; Upgrade covers versions released before its date; Demo and
    /// TermBase stop working on their date.
    /// </summary>
    internal enum LicenseType
    {
        Permanent = 0,
        Demo = 1,
        Upgrade = 2,
        TermBase = 3
    }
}
