/*
 * Chooses the interface culture from an explicit name, else the last saved language, else
 * ConfigService.Language, then passes it to ResourceService and records the name in
 * CurrentLanguage.
 */
using System.Globalization;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Data.Localization
{
	public static class LocalizationService
	{			
		public static void LoadLanguage(string languageName)
		{
			if (string.IsNullOrEmpty(languageName))
			{
				languageName = ConfigService.GetLastSavedLanguageKey();
				if (string.IsNullOrEmpty(languageName))
				{
					languageName = ConfigService.Language;
				}
			}

			// An unknown culture name makes the CultureInfo constructor throw before
			// CurrentLanguage changes.
			var cultureInfo = new CultureInfo(languageName);
			ResourceService.SetLanguage(cultureInfo);
			_currentLanguage = languageName;
		}
		
		public static string CurrentLanguage
		{
            get { return _currentLanguage; }
		}

        /// <summary>
        /// Stays empty until LoadLanguage first succeeds.
        /// </summary>
        private static string _currentLanguage = string.Empty;
	}
}
