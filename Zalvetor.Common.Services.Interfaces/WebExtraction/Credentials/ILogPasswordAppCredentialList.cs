namespace Zalvetor.Common.Services.Interfaces.WebExtraction.Credentials
{
    /// <summary>
    /// The numbers are part of the contract and must stay fixed.
    /// </summary>
    public enum DeviceTypeEnum
    {
        AndroidV2 = 0,
        AndroidV4 = 1,
        IPhone = 2
    }

    /// <summary>
    /// One credential taken from an extracted web application.
    /// </summary>
    public interface ICredential
    {
        string Id { get; set; }
        ExtractedApplicationsEnum Application { get; }
        string CredentialType { get; }
    }

    public interface IToken : ICredential
    {
        string Key { get; set; }
    }
}
