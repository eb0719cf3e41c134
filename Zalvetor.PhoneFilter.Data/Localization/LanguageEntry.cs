using System.Drawing;

namespace Zalvetor.PhoneFilter.Data.Localization
{
	/// <summary>
	/// One language of languages.xml: its code, display name and flag icon (null without one).
	/// </summary>
	public class LanguageEntry
	{
		public LanguageEntry(string languageCode, string name, Image icon)
		{
			LanguageCode = languageCode;
			Name = name;
			Icon = icon;
		}

		public string LanguageCode { get; private set; }
		public string Name { get; private set; }
		public Image Icon { get; private set; }
	}
}
