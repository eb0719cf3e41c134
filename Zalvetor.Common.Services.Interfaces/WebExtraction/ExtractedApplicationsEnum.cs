using System.ComponentModel;

namespace Zalvetor.Common.Services.Interfaces.WebExtraction
{
    /// <summary>
    /// The numbers are part of the contract and must stay fixed; the Description text can differ
    /// from the member name.
    /// </summary>
    public enum ExtractedApplicationsEnum
    {
        None = 0,

        [Description("Twitter")]
        Twitter = 1,

        [Description("Facebook")]
        Facebook = 2,

        [Description("Dropbox")]
        Dropbox = 3,

        [Description("GoogleDrv")]
        GoogleDrive = 4,

        [Description("YahooMaill")]
        YahooMail = 5,

        [Description("GoogleLH")]
        GoogleLocationHistory = 6,

        [Description("GoogleWeb")]
        GoogleWeb = 7,

        [Description("Gmail")]
        Gmail = 8,

        [Description("Outlook")]
        Outlook = 9,

        [Description("Kik")]
        Kik = 10
    }
}
