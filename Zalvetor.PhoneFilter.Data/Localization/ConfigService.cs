/*
 * Static settings for the interface language and the list of offered languages. Language prefers a
 * value set at runtime, then the Language app setting, then "En", and raises SettingsChanged on
 * every set. The chosen code is also stored as a length-prefixed string in a settings file under
 * PathService's settings folder. GetSupportedLanguages builds entries from an XML list in the
 * localization folder, taking display names from resources when present and loading flag images
 * from files. Errors while saving or listing are logged and turned into a false result or a
 * partial list.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Zalvetor.Logger;
using Zalvetor.PhoneFilter.Data.Localization;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Data.Localization
{
	public static class ConfigService
	{
		private const string LANGUAGE_CONFIGKEY = "Language";
		/**
		 * File that is used to read list of supported languages from.
		 */
		private const string LANGUAGES_FILE = "languages.xml";

		/**
		 * File that is used to save selected language.
		 */
		private const string SETTINGS_FILE = "settings.cnf";

		private const string LANGUAGE_ELEMENT_NAME = "Language";
		private const string LANGUAGE_CODE_ATTRIBUTE_NAME = "Code";
		private const string LANGUAGE_ICON_ATTRIBUTE_NAME = "Icon";
		private const string LANGUAGE_NAME_ATTRIBUTE_NAME = "Name";

		public static event EventHandler SettingsChanged;

		/// <summary>
		/// The sender is null because the class is static.
		/// </summary>
		private static void OnSettingsChanged()
		{
			if (SettingsChanged != null)
			{
				SettingsChanged(null, new EventArgs());
			}
		}

		private static string _language;

		public static string Language
		{
			get
			{
				// Only null falls through each step; an empty string set at runtime or in config
				// is returned as it is.
				return _language ?? ConfigurationManager.AppSettings[LANGUAGE_CONFIGKEY] ?? "En";
			}
			set
			{
				_language = value;
				OnSettingsChanged();
			}
		}

		private static T GetValue<T>(string key) where T : struct
		{
			var value = ConfigurationManager.AppSettings[key];
			Type type = typeof(T);
			T retVal = default(T);
			MethodInfo method = type.GetMethods(BindingFlags.Static | BindingFlags.Public).Where(m => m.Name == "TryParse").FirstOrDefault();
			if (method != null)
			{
				object ret = method.Invoke(null, new object[] { value, retVal });
				if (ret != null && (bool)ret)
				{
					method = type.GetMethods(BindingFlags.Static | BindingFlags.Public).Where(m => m.Name == "Parse").FirstOrDefault();
					if (method != null)
					{
						return (T)method.Invoke(null, new object[] { value });
					}
				}
			}
			return default(T);
		}

		public static string GetLastSavedLanguageKey()
		{
			string dirPath = PathService.GetSettingsFolderPath;
			if (Directory.Exists(dirPath))
			{
				string filePath = Path.Combine(dirPath, SETTINGS_FILE);
				if (File.Exists(filePath))
				{
					// ReadString matches the length-prefixed format written by
					// BinaryWriter.Write(string) in SaveSelectedLanguage; read errors are not
					// caught here, and a missing folder or file gives an empty string.
					using (BinaryReader reader = new BinaryReader(File.Open(filePath, FileMode.Open)))
					{
						string lCode = reader.ReadString();
						return lCode;
					}
				}
			}
			return string.Empty;
		}

		public static bool SaveSelectedLanguage(string languageCode)
		{
			try
			{
				string dirPath = PathService.GetSettingsFolderPath;
				if (!Directory.Exists(dirPath))
				{
					Directory.CreateDirectory(dirPath);
				}
				string filePath = Path.Combine(dirPath, SETTINGS_FILE);
				// FileMode.Create overwrites any earlier saved choice.
				using (BinaryWriter writer = new BinaryWriter(File.Open(filePath, FileMode.Create)))
				{
					writer.Write(languageCode);
				}
				return true;
			}
			catch (Exception ex)
			{
				// The failure is logged at info level with only the stack trace and reported as
				// false.
				LoggerService.WriteInfo(string.Format("ConfigService.SaveSelectedLanguage(): {0} ", ex.StackTrace));
				return false;
			}
		}

		public static List<LanguageEntry> GetSupportedLanguages()
		{
			var res = new List<LanguageEntry>();
			try
			{
				string languagefilePath = Path.Combine(PathService.LocalizationDirectory, LANGUAGES_FILE);
				if (!File.Exists(languagefilePath))
				{
					LoggerService.WriteError("Cant find languages file '{0}'.", languagefilePath);
					return res;
				}

				var document = new XmlDocument();
				// With a null XmlResolver, external resources referenced by the file are not
				// fetched while loading.
				document.XmlResolver = null;
				document.Load(languagefilePath);
				if (document.DocumentElement != null)
				{
					// Only direct child elements named Language are used; other nodes are ignored.
					foreach (var node in document.DocumentElement)
					{
						var element = node as XmlElement;
						if (element != null && element.Name == LANGUAGE_ELEMENT_NAME)
						{
							var code = element.GetAttribute(LANGUAGE_CODE_ATTRIBUTE_NAME);
							// The icon file name is "flag." plus the Icon attribute; for example
							// Icon "de.png" gives "flag.de.png" in the localization folder.
							var icon = string.Format("flag.{0}", element.GetAttribute(LANGUAGE_ICON_ATTRIBUTE_NAME));
							var nameStr = ResourceService.GetString(string.Format("LanguageEntry_{0}", code));
							// Resource text under "LanguageEntry_" plus the code wins; the Name
							// attribute is used only when that text is null or empty.
							var name = string.IsNullOrEmpty(nameStr) ? element.GetAttribute(LANGUAGE_NAME_ATTRIBUTE_NAME) : nameStr;

							Image image = null;
							try
							{
								string pathToImage = Path.Combine(PathService.LocalizationDirectory, icon);
								if (File.Exists(pathToImage))
								{
									// Image.FromFile keeps the file locked until the image is
									// disposed; if loading fails, the error is logged and the
									// entry is added without an image.
									image = Image.FromFile(pathToImage);
								}
							}
							catch (Exception ex)
							{
								LoggerService.WriteInfo(string.Format("ConfigService.GetSupportedLanguages(): {0} ", ex.StackTrace));
							}

							var entry = new LanguageEntry(code, name, image);
							
							res.Add(entry);
						}
					}
				}
				return res;
			}
			catch (Exception ex)
			{
				// An error part way through returns the entries already collected.
				LoggerService.WriteInfo(string.Format("ConfigService.GetSupportedLanguages(): {0} ", ex.StackTrace));
				return res;
			}
		}
	}
}
