/*
 * Computes the application's folders once in the static constructor: the directory of the entry
 * assembly, and a base folder nested two levels under the user's roaming application data.
 * Localization files are looked up next to the executable, and settings are kept under the base
 * folder.
 */
using System;
using System.IO;
using System.Reflection;

namespace Zalvetor.PhoneFilter.Data.Localization
{
    public static class PathService
    {
        #region Constants
        private const string ZALVETOR_DIRECTORY_NAME = "Zalvetor Mobile Synchronization";
        private const string UFED_PHONE_DETECTIVE_DIRECTORY_NAME = "UFED Phone Detective";
		private const string LOCALIZATION_DIRECTORY_NAME = "Localization";
		private const string SETTINGS_DIRECTORY_NAME = "Settings";
		#endregion Constants

		#region Member Data
		private static readonly string ApplicationDirectory;
		private static readonly string ApplicationDataDirectory;
		private static readonly string BaseApplicationDataDirectory;
		#endregion Member Data

		#region Constructors
		static PathService()
        {
            ApplicationDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var executingAssembly = Assembly.GetEntryAssembly();
            var executingAssemblyFileInfo = new FileInfo(executingAssembly.Location);
            ApplicationDirectory = executingAssemblyFileInfo.DirectoryName;

            // The three-part Path.Combine nests both fixed folder names under the application data
            // folder.
            BaseApplicationDataDirectory = Path.Combine(ApplicationDataDirectory, ZALVETOR_DIRECTORY_NAME, UFED_PHONE_DETECTIVE_DIRECTORY_NAME);
        }
        #endregion Constructors

        #region Properties
		public static string LocalizationDirectory { get { return Path.Combine(ApplicationDirectory, LOCALIZATION_DIRECTORY_NAME); } }
		/// <summary>
		/// Removes the base folder plus a backslash, so base\Settings\x becomes Settings\x and a
		/// path outside the base is returned unchanged; Replace removes every occurrence, not only
		/// a leading one.
		/// </summary>
		public static string GetRelativePath(string path) { return path.Replace(BaseApplicationDataDirectory + "\\", ""); }
		/// <summary>
		/// This folder may not exist yet; SaveSelectedLanguage creates it when needed.
		/// </summary>
		public static string GetSettingsFolderPath { get { return Path.Combine(BaseApplicationDataDirectory, SETTINGS_DIRECTORY_NAME); } }
		#endregion Properties
    }
}
