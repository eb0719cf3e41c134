/*
 * Writes a plain-text report about a phone the user could not find. The report holds the suggested
 * model, vendor and URL, version info and user notes, then the matcher's phone type and
 * per-question selections when a matcher was supplied. The base class's save command calls
 * GenerateReport with the chosen path, and saving is enabled only once a model is entered.
 */
using System.Linq;
using System.Text;
using System.IO;
using Zalvetor.PhoneFilter.Data;
using Zalvetor.PhoneFilter.Data.Matching;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    public class CantFindPhoneVM : ReportBaseVM
    {
        #region fields

        private readonly PhoneMatcher _matcher;

        #endregion
        public string Model { get; set; }

        public string Vendor { get; set; }

        public string Url { get; set; }

        public CantFindPhoneVM(PhoneMatcher matcher)
        {
            _matcher = matcher;
        }

        /// <summary>
        /// ctor from an existing phone
        /// </summary>
        /// <param name="p">phone</param>
        public CantFindPhoneVM(Phone p)
        {
            Model = p.Model;
            Vendor = p.Vendor;
            
        }

        protected override bool InternalCanSaveReport()
        {
            // Vendor and Url may stay empty; only a null or empty Model blocks saving.
            return !string.IsNullOrEmpty(Model);
        }

        protected override void GenerateReport(string outputPath)
        {            
            var builder = new StringBuilder();

            builder.AppendLine("PhoneDetective \"Cant Find Phone\" Report\r\n=============================\n");
            
            WriteSuggestedPhoneDetails(builder);
            WriteVersionInformation(builder);
            WriteUserNote(builder);

            WriteCurrentlySelectedValues(builder);            

            // WriteAllText creates the file or replaces an existing file's contents.
            File.WriteAllText(outputPath, builder.ToString());
        }

        private void WriteSuggestedPhoneDetails(StringBuilder builder)
        {
            builder.AppendLine();

            builder.AppendLine("SUGGESTED PHONE VALUES:\r\n-------------------------");

            WriteTuple("Model", Model, builder);
            WriteTuple("Vendor", Vendor, builder);
            WriteTuple("Url", Url, builder);
        }

        private void WriteCurrentlySelectedValues(StringBuilder builder)
        {
            if (_matcher == null) return;
            
            builder.AppendLine();

            builder.AppendLine("SELECTED VALUES:\r\n-------------------------");

            // Write Phone Type
            WriteTuple("Phone Type", _matcher.PhoneType.ToString(), builder);
            
            // Write Selected Values
            foreach (IQuestionMatcher q in _matcher.OrderBy(q => q.Question.Name))
            {                
                WriteTuple(q.Question.Name, string.Join(",", q.SelectedValues), builder);
            }
        }
    }
}
