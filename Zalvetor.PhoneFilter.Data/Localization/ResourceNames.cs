/*
 * Resource keys for application-wide strings, kept as constants so callers look text up through
 * one shared set of names rather than repeated literals.
 */
namespace Zalvetor.PhoneFilter.Data.Localization
{
	public class ResourceNames
	{
		public const string ApplicationName = "PHONEFILTER_APPLICATION_NAME";
		public const string CantFindPhoneForTac = "PHONEFILTER_CANT_FIND_PHONE_FOR_TAC";
		public const string UnExpectedError = "PHONEFILTER_UNEXPECTED_ERROR";
		public const string SupportInformation = "PHONEFILTER_SUPPORT_INFORMATION";
		public const string PhoneInformation = "PHONEFILTER_PHONE_INFORMATION";
        public const string PhoneDna = "PHONEFILTER_PHONE_DNA";

	}
}
