using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Common.Resources
{
    /// <summary>
    /// Provides access to declared resources, such as strings, settings, and embedded objects.
    /// </summary>
    public static class ResourceService
    {
        #region Fields
        
        /// <summary>
        /// Holds the list of resource managers that are loaded into the resource service.
        /// </summary>
        private static readonly List<ResourceManager> _resourManagers;

        private static CultureInfo _neutralLanguage;

        private static ResourceManager _mainResource;

        private static readonly Boolean _isInDebugMode;

        private static CultureInfo _currentLanguage;

        private static CultureInfo[] _availableLanguages;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceService"/> class 
        /// and appends <see cref="Properties.Resources.ResourceManager"/> to the resource service.
        /// </summary>
        static ResourceService()
        {
            _resourManagers = new List<ResourceManager>();
            // Captured once; later changes to the thread's UI culture are not followed, only
            // SetLanguage changes it.
            _currentLanguage = CultureInfo.CurrentUICulture;
            AppendResources(Properties.Resources.ResourceManager);
            // Read from the process command line once, at first use of the class.
            _isInDebugMode = Environment.GetCommandLineArgs().Contains("/debugresources");
        }

        #endregion
        
        #region Properties

        /// <summary>
        /// Use this instead of <code>Thread.CurrentUICulture</code>.
        /// </summary>
        public static CultureInfo CurrentLanguage
        {
            get { return _currentLanguage; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Adds an assembly to the resource service.
        /// </summary>
        /// <param name="assembly">The assembly to add.</param>
        public static void AppendResources(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");

            // Reflection-only assemblies cannot give resource managers, so they add nothing.
            if (assembly.ReflectionOnly)
                return;

            foreach (AssemblyResourceAttribute resourceAttribute in assembly.GetCustomAttributes(typeof(AssemblyResourceAttribute), false))
            {
                Zalvetor.Logger.LoggerService.WriteDebug("Loading resources from Assembly: {0}", assembly.ManifestModule.ScopeName);
                // For "Foo.dll" or "Foo.exe" with name "Strings" the base name is "Foo.Strings".
                var resourceManagerName = string.Format("{0}.{1}", System.IO.Path.GetFileNameWithoutExtension(assembly.ManifestModule.ScopeName), resourceAttribute.ResourceName);
                AppendResources(new ResourceManager(resourceManagerName, assembly));
            }
        }

        /// <summary>
        /// Adds a resource manager to the resource service.
        /// </summary>
        /// <param name="resourceManager">The resource manager to add.</param>
        public static void AppendResources(ResourceManager resourceManager)
        {
            if (resourceManager == null)
                throw new ArgumentNullException("resourceManager");

            _resourManagers.Add(resourceManager);
            // A cached empty language list is dropped when a manager arrives so the next query
            // searches again; a non-empty cache is kept.
            if ((_availableLanguages != null) && (_availableLanguages.Length == 0))
                _availableLanguages = null;
        }

        /// <summary>
        /// Set the module's main resource manager, which is also added as a 'normal' resource manager.
        /// Can be called only once!
        /// </summary>
        /// <param name="resourceManager">The module's resource manager</param>
        public static void AppendMainResource(ResourceManager resourceManager)
        {
            AppendMainResource(resourceManager, CultureInfo.GetCultureInfoByIetfLanguageTag("en"));
        }
        
        /// <summary>
        /// Set the module's main resource manager, which is also added as a 'normal' resource manager.
        /// Can be called only once!
        /// </summary>
        /// <param name="resourceManager">The module's resource manager</param>
        /// <param name="neutralLanguage">The "neutral" language of the resources associated with the resource manager (typically it is english).</param>
        public static void AppendMainResource(ResourceManager resourceManager, CultureInfo neutralLanguage)
        {
            // Checked before anything is appended, so a second call leaves the manager list
            // unchanged.
            if (_mainResource != null)
                throw new InvalidOperationException("A main resource was already set.");

            if (neutralLanguage == null)
                throw new ArgumentNullException("neutralLanguage");

            AppendResources(resourceManager);
            _mainResource = resourceManager;
            _neutralLanguage = neutralLanguage;
            // Clears the cache so the next query searches the main resource with its neutral
            // language.
            _availableLanguages = null;
        }

        /// <summary>
        /// Gets a resource associated with key <paramref name="resourceKey"/>
        /// </summary>
        /// <typeparam name="T">The expected type of the resource.</typeparam>
        /// <param name="resourceKey">The requested resource key.</param>
        /// <returns>The value associated with <paramref name="resourceKey"/> in the resource files.</returns>
        /// <exception cref="MissingManifestResourceException">
        /// There is no resource associated with key resourceKey.
        /// </exception>
        /// <exception cref="InvalidCastException">
        /// The retrieved resource is not of the expected type <paramref name="resourceKey"/>.
        /// </exception>
        public static T GetResource<T>(string resourceKey)
        {
            object res = GetResource(resourceKey);
            if (res == null)
                return default(T);

            // A null result returns default(T) before this check, so only a found value of the
            // wrong type throws.
            if (!(res is T))
                throw new InvalidCastException(string.Format("The resource '{0}' is of an unexpected type {1}. The expected type is {2}.", resourceKey, res.GetType().Name, typeof(T).Name));

            return (T)res;
        }

        /// <summary>
        /// Gets a string resource associated with key <paramref name="resourceKey"/>
        /// </summary>
        /// <param name="resourceKey">The requested resource key.</param>
        /// <returns>The value associated with <paramref name="resourceKey"/> in the resource files.</returns>
        /// <exception cref="InvalidCastException">
        /// The retrieved resource is not of the expected type <paramref name="resourceKey"/>.
        /// </exception>
        public static string GetString(string resourceKey)
        {
            return GetResource<string>(resourceKey);
        }

        /// <summary>
        /// Gets a string resource associated with key <paramref name="resourceKey"/>,
        /// then treats it as a format string, using the specified language CultureInfo, 
        /// and format parameters.
        /// </summary>
        /// <param name="resourceKey">The requested resource key.</param>
        /// <param name="args">Parameters.</param>
        public static string GetString(string resourceKey, params object[] args)
        {
            string resource = GetResource(resourceKey, _currentLanguage, false) as string;
            // A missing key is returned unformatted, so placeholders in the key are never filled.
            if (resource == null)
                return resourceKey;

            // Formats with the chosen interface language, e.g. a resource "{0:N1} MB" with 1234.5
            // gives "1,234.5 MB" under English.
            return string.Format(_currentLanguage, resource, args);
        }

        /// <summary>
        /// Gets a string resource associated with the enum value.
        /// </summary>
        /// <param name="enumValue">The enum value the resource name is to be found for</param>
        /// <param name="fallbackToEnumValue">if set to <c>true</c> [fallback to enum value].</param>
        /// <param name="language">The language.</param>
        /// <returns>The requested resource as a string.</returns>
        public static string GetString(Enum enumValue, bool fallbackToEnumValue = true, CultureInfo language = null)
        {
            var enumType = enumValue.GetType();
            if (!enumType.IsEnum)
                throw new ArgumentException("T must be of Enum type.");

            // Values not defined in the enum, such as combined flags, get their plain ToString
            // text with no lookup.
            if (!Enum.IsDefined(enumType, enumValue))
            {
                Zalvetor.Logger.LoggerService.WriteDebug("Enum value '{0}' does not exist in Enum type '{1}'.", enumValue.ToString(), enumType);
                return enumValue.ToString();
            }

            if (language == null) language = _currentLanguage;

            // For Color.Red the key is "ENUM_Color_Red".
            var resourceKey = "ENUM_" + enumType.Name + "_" + enumValue;

            // try to find the friendly name using resource key
            var val = GetResource(resourceKey, language, false) as string;
            if (val != null) return val;

            // if not found, try to find given a resource using the Name of the type
            if (fallbackToEnumValue) val = GetResource(enumValue.ToString(), language, false) as string;
            if (val != null) return val;

            // default - return the Enum name
            return enumValue.ToString();
        }

        /// <summary>
        /// Returns a special symbol resource associated given a string key.
        /// </summary>
        /// <param name="symbolKey">The key associated with the requested symbol.</param>
        public static string GetSymbol(string symbolKey)
        {
            if (string.IsNullOrEmpty(symbolKey))
                throw new ArgumentException("symbolKey cannot by null or empty.", "resourceKey");

            string resource;

            // For "Bullet" the key becomes "SYM_Bullet".
            var realSymbolKey = string.Format("SYM_{0}", symbolKey);
            resource = GetResource(realSymbolKey, _currentLanguage, false) as string;

            // A missing symbol gives symbolKey itself.
            if (resource != null)
                return resource;

            return symbolKey;
        }

        /// <summary>
        /// Returns a string resource associated with the 
        /// <paramref name="resourceKey"/>.
        /// </summary>
        /// <param name="resourceKey">The key associated with the requested resource.</param>
        public static object GetResource(string resourceKey)
        {
            return GetResource(resourceKey, _currentLanguage);
        }

        /// <summary>
        /// Returns a string resource associated with the 
        /// <paramref name="resourceKey"/>. <paramref name="resourceKey"/>, using
        /// the specfied <paramref name="language"/>.
        /// </summary>
        /// <param name="resourceKey">The key associated with the requested resource.</param>
        /// <param name="language">The culture info describing the language.</param>
        public static object GetResource(string resourceKey, CultureInfo language)
        {
            return GetResource(resourceKey, language, true);
        }

        /// <summary>
        /// Lookup order is the main resource first, then every appended manager from newest to
        /// oldest, so a later registration overrides an earlier one for the same key. When nothing
        /// is found, the key itself is returned, or null when returnKeyForMissingResources is
        /// false.
        /// </summary>
        private static object GetResource(string resourceKey, CultureInfo language, bool returnKeyForMissingResources)
        {
            if (string.IsNullOrEmpty(resourceKey))
                throw new ArgumentException("resourceKey cannot by null or empty.", "resourceKey");

            object resource = null;
            if (_mainResource != null)
            {
                // The main resource was also appended to the list, so on a miss it is queried a
                // second time in the loop below.
                resource = _mainResource.GetObject(resourceKey, language);
                if (resource != null)
                    return resource;
            }

            // seek resource, starting from the latest enlisted ResourceManager
            for (int i = _resourManagers.Count - 1; i >= 0; i--)
            {
                resource = _resourManagers[i].GetObject(resourceKey, language);
                if (resource != null)
                    return resource;
            }

            // resource not found. 
            Zalvetor.Logger.LoggerService.WriteDebug("Resource with key '{0}' could not be found for culture '{1}'.", resourceKey, language.IetfLanguageTag);

            // Callers that chain fallbacks pass false so a missing key reads as null rather than
            // being mistaken for a found text.
            if (!returnKeyForMissingResources)
                resourceKey = null;

            return resourceKey;
        }

        /// <summary>
        /// Sets the application's current language. Affects the current thread only. NOTE: Should be called in the application's main thread.
        /// </summary>
        /// <param name="language">A <see cref="CultureInfo"/> describing the new language.</param>
        public static void SetLanguage(CultureInfo language)
        {
            if (language == null)
                throw new ArgumentNullException("language");

            // Only the stored value changes; the thread's culture is left as it is.
            _currentLanguage = language;
            Zalvetor.Logger.LoggerService.WriteInfo("A new language was set: {0} ", _currentLanguage.IetfLanguageTag);
        }

        /// <summary>
        /// Retrieves the collection of available UI languages for this application.
        /// </summary>
        /// <returns></returns>
        public static ICollection<CultureInfo> GetAvailableLanguages()
        {
            if (_availableLanguages == null)
            {
                // Without a main resource the first appended manager is searched, which is the
                // built-in Properties.Resources from the static constructor, with English as its
                // neutral language, as AppendMainResource takes by default.
                if (_mainResource != null)
                    _availableLanguages = new List<CultureInfo>(GetResourceLanguages(_mainResource, _neutralLanguage)).ToArray();
                else if (_resourManagers.Count > 0)
                    _availableLanguages = new List<CultureInfo>(GetResourceLanguages(_resourManagers[0], CultureInfo.GetCultureInfoByIetfLanguageTag("en"))).ToArray();
                else
                    _availableLanguages = new CultureInfo[] { };
            }

            return _availableLanguages;
        }

        /// <summary>
        /// Retrieves the languages available for a resource file given a resource manager.
        /// </summary>
        /// <param name="resourceManager">The resource manager to retrieve the languages for</param>
        /// <param name="neutralLanguage">The neutral language associated with the resource manager, typically it is the English language.</param>
        /// <returns>A collection of <see cref="CultureInfo"/>, 
        /// each one containing the cuture information of a language 
        /// supported by the resource.
        /// </returns>
        private static IEnumerable<CultureInfo> GetResourceLanguages(ResourceManager resourceManager, CultureInfo neutralLanguage)
        {
            // MainAssembly is a non-public field of ResourceManager read by reflection; if the
            // runtime lacks it or it is null, no languages are reported.
            var mainAssemblyIfield = typeof(ResourceManager).GetField("MainAssembly", BindingFlags.Instance | BindingFlags.NonPublic);
            if (mainAssemblyIfield == null)
                return Enumerable.Empty<CultureInfo>();

            var mainAssembly = mainAssemblyIfield.GetValue(resourceManager) as Assembly;
            if (mainAssembly == null)
                return Enumerable.Empty<CultureInfo>();

            const string _languagesLoadingDomainFriendlyName = "LanguagesLoading domain";
            // Satellite assemblies are probed inside a throwaway domain so the assemblies loaded
            // while probing go away with Unload instead of staying in the application domain.
            var domain = AppDomain.CreateDomain(_languagesLoadingDomainFriendlyName);
            var retVal = new List<CultureInfo>();
            try
            {
                var ifType = typeof(LanguagesFinder);
                // LanguagesFinder derives from MarshalByRefObject, so its method runs in the other
                // domain and only the resulting list crosses back.
                var ifFinder = (LanguagesFinder)domain.CreateInstanceAndUnwrap(ifType.Assembly.FullName, ifType.FullName);
                retVal = ifFinder.GetResourceLanguages(mainAssembly, neutralLanguage.IetfLanguageTag);
            }
            catch
            {
                // ignored
            }
            finally
            {
                // Runs even when probing throws, so the domain is never left loaded; any failure
                // yields an empty list.
                AppDomain.Unload(domain);
            }

            return retVal;
        }

        #endregion
    }

    internal class LanguagesFinder : MarshalByRefObject
    {
        #region Methods

        [DebuggerNonUserCode]
        public List<CultureInfo> GetResourceLanguages(Assembly assembly, string neutralLanguageIetfLanguageTag)
        {
            var retVal = new List<CultureInfo>();

            // Every known neutral and specific culture is tried, so the cost grows with the size
            // of the system culture list.
            var cultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures | CultureTypes.SpecificCultures);
            foreach (var cultureInfo in cultures)
            {
                // always include the neutral language of the resource manager in the results
                // since it is treated as the 'default' language
                if (cultureInfo.IetfLanguageTag == neutralLanguageIetfLanguageTag)
                {
                    retVal.Add(cultureInfo);
                    continue;
                }

                try
                {
                    // The loaded assembly is ignored; success alone marks the culture as
                    // installed.
                    assembly.GetSatelliteAssembly(cultureInfo);
                }
                catch
                {
                    // A culture with no satellite assembly is skipped.
                    continue;
                }

                retVal.Add(cultureInfo);
            }

            return retVal;
        }

        #endregion
    }
}
