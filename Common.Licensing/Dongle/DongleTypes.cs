namespace Common.Licensing.Dongle
{
    /// <summary>
    /// Where a dongle sits: plugged into this computer, or served by a licence manager on the network.
    /// </summary>
    internal enum DongleTypes
    {
        Hardware,
        Network
    }
}
