using Microsoft.Win32;

namespace Common.Licensing.Helpers
{
    /// <summary>
    /// The registry keys that the installer creates for licensing: the product key, whose default
    /// value holds the software licence and whose other values hold reminder settings, and the
    /// key under the classes root that keeps the computer's persistent random bytes.
    /// </summary>
    internal static class RegistryUtils
    {
        internal const string PRODUCT_REGISTRY_PATH = @"SOFTWARE\Zalvetor\Licensing";

        internal const string SOFTWARE_REGISTRY_PATH = @"SOFTWARE\Classes";

        /// <summary>
        /// Relative to RegistrySoftwareRoot.
        /// </summary>
        internal const string RANDOM_REGISTRY_PATH = @"CLSID\{6C1B3E4A-52D8-4F0B-9E37-1A2D5C7F8B90}";

        /// <summary>
        /// The product key opened for writing, or null when it is missing or not writable.
        /// </summary>
        internal static RegistryKey RegistryProductRoot
        {
            get
            {
                try
                {
                    return Registry.LocalMachine.OpenSubKey(PRODUCT_REGISTRY_PATH, true);
                }
                catch (System.Security.SecurityException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The classes root, opened for reading; callers open RANDOM_REGISTRY_PATH under it.
        /// </summary>
        internal static RegistryKey RegistrySoftwareRoot => Registry.LocalMachine.OpenSubKey(SOFTWARE_REGISTRY_PATH);

        /// <summary>
        /// True when both the product key and the random key exist.
        /// </summary>
        internal static bool RegistryPathsExist()
        {
            using (var product = Registry.LocalMachine.OpenSubKey(PRODUCT_REGISTRY_PATH))
            using (var random = Registry.LocalMachine.OpenSubKey(SOFTWARE_REGISTRY_PATH + @"\" + RANDOM_REGISTRY_PATH))
            {
                return product != null && random != null;
            }
        }
    }
}
