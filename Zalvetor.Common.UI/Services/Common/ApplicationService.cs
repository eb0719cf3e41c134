using System;
using System.IO;
using System.Reflection;
using Zalvetor.Common.Services.Interfaces;
using Zalvetor.Common.UI.Utils;

namespace Zalvetor.Common.Services.Common
{
    /// <summary>
    /// Answers for the running program from its entry assembly. The data folders are named by the
    /// entry assembly's company and product.
    /// </summary>
    public class ApplicationService : IApplicationService
    {
        private const string LicensingFolderName = "Licensing";

        public Assembly EntryAssembly
        {
            get { return Assembly.GetEntryAssembly(); }
        }

        public string Copyright
        {
            get { return GetAttribute<AssemblyCopyrightAttribute>(a => a.Copyright); }
        }

        public string Title
        {
            get { return GetAttribute<AssemblyTitleAttribute>(a => a.Title); }
        }

        public string ProductName
        {
            get { return GetAttribute<AssemblyProductAttribute>(a => a.Product); }
        }

        public string Company
        {
            get { return GetAttribute<AssemblyCompanyAttribute>(a => a.Company); }
        }

        public Version Version
        {
            get { return EntryAssembly.GetName().Version; }
        }

        public string RunPath
        {
            get { return Path.GetDirectoryName(EntryAssembly.Location); }
        }

        public bool IsDesignMode
        {
            get { return DesignerHelpers.IsInDesignModeStatic; }
        }

        public bool Is64Bit
        {
            get { return Environment.Is64BitProcess; }
        }

        /// <summary>
        /// The folder where licensing keeps its files, under the public application data; it is
        /// created when missing.
        /// </summary>
        public string LicensingPath
        {
            get { return Directory.CreateDirectory(Path.Combine(PublicApplicationDataPath, LicensingFolderName)).FullName; }
        }

        public string ApplicationDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Company, ProductName); }
        }

        public string PublicApplicationDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Company, ProductName); }
        }

        public string ProgramFilesDir
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles); }
        }

        /// <summary>
        /// The attribute's value on the entry assembly, or an empty string when it has none.
        /// </summary>
        private string GetAttribute<T>(Func<T, string> value) where T : Attribute
        {
            var attribute = (T)Attribute.GetCustomAttribute(EntryAssembly, typeof(T));
            return attribute == null ? string.Empty : value(attribute);
        }
    }
}
