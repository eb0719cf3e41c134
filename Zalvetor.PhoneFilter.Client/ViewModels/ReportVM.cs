using System.IO;
using System.Text;
using Zalvetor.PhoneFilter.Data;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    /// <summary>
    /// Generates reports about phone information
    /// </summary>
    public class ReportVM : ReportBaseVM
    {

        /// <summary>
        /// Types of reports
        /// </summary>
        public enum ReportType
        {
            /// <summary>
            /// An error report
            /// </summary>
            Error,
            /// <summary>
            /// A missing phone report
            /// </summary>
            Missing
        }

        /// <summary>
        /// The type of report we're making
        /// </summary>
        public ReportType Type { get; private set; }

        /// <summary>
        /// Creates a new instance of the ReportVM class
        /// </summary>
        /// <param name="phone">The phone</param>
        /// <param name="type">The type of report</param>
        public ReportVM(Phone phone, ReportType type)
        {
            SelectedPhone = phone;
            Type = type;
        }

        /// <summary>
        /// Generates the report file
        /// </summary>
        protected override void GenerateReport(string outputPath)
        {
            var sb = new StringBuilder();
            // Type formats as its enum name, giving e.g. "PhoneDetective Error Report".
            sb.AppendLine(string.Format("PhoneDetective {0} Report\r\n=============================\n", Type));
            // Sections are written in this order: phone, version, user note.
            WritePhoneInformation(SelectedPhone, sb);
            WriteVersionInformation(sb);
            WriteUserNote(sb);
            // Replaces any existing file at outputPath.
            File.WriteAllText(outputPath, sb.ToString());
        }

        /// <summary>
        /// Implements custom rules for CanSaveReport
        /// </summary>
        protected override bool InternalCanSaveReport()
        {
            // A report can only be saved with a note. Whitespace alone still counts as a note.
            return !string.IsNullOrEmpty(Notes);
        }
    }
}
