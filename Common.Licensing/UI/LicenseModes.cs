namespace Common.Licensing.UI
{
    /// <summary>
    /// Where licences are looked for: this computer (hardware dongle and software licence) or a
    /// network dongle. Stored in the settings as its number.
    /// </summary>
    public enum LicenseModes
    {
        Local = 0,
        Network = 1
    }

    /// <summary>
    /// How the network dongle is found: by broadcast, or at one configured host.
    /// </summary>
    internal enum NetDongleConfigurations
    {
        Broadcast,
        SpesificHost
    }

    /// <summary>
    /// Kind of a message shown in the licence window.
    /// </summary>
    internal enum MessageStates
    {
        Info,
        Success,
        Warning,
        Error
    }

    /// <summary>
    /// The content of the licence window for one licence mode.
    /// </summary>
    internal interface ILicenseContent
    {
        void LoadData();
    }
}
