/*
 * Builds the view model for one phone: it pairs the question definitions in the question container
 * with the phone's stored answers, looks up support items by the phone's AutoPk and FamilyId, and
 * exposes commands for printing and for opening report windows. QuestionValues groups non-empty
 * answers by category. Print turns those groups and the support items into a styled FlowDocument
 * and sends it to a print dialog. Styles and header texts come from application resources through
 * GetResource. InfoType is chosen in the constructor and decides which of the two report commands
 * can execute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Zalvetor.Common.Utils.WPF.Commands;
using Zalvetor.Common.Utils.WPF.MVVM;
using Zalvetor.PhoneFilter.Client.Utils.PhoneSupport;
using Zalvetor.PhoneFilter.Client.Utils.ReportMetaData.Manager;
using Zalvetor.PhoneFilter.Data;
using Zalvetor.PhoneFilter.Data.Definition;
using Common.Resources;
using System.Windows.Controls;
using Paragraph = System.Windows.Documents.Paragraph;
using TableCell = System.Windows.Documents.TableCell;
using TableRow = System.Windows.Documents.TableRow;
using TableRowGroup = System.Windows.Documents.TableRowGroup;


namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    /// <summary>
    /// Answers are read from Phone on each request and never cached, so the printout and bound
    /// lists show the phone's values as they are when enumerated.
    /// </summary>
    public class PhoneInfoVM : BaseVM
    {
        private const double TABLEHEADER_FONTSIZE = 16.0;

        private readonly QuestionContainer _container;
        private readonly SupportContainer _supportContainer;

        public Phone Phone { get; private set; }
        private Visibility _buttonsPanelVisibility = Visibility.Visible;
        /// <summary>
        /// ShowTac is for phones flagged as TAC-only and enables only ReportMissing; ShowNormal
        /// enables only ReportError.
        /// </summary>
        public enum Type
        {
            ShowTac,
            ShowNormal
        }

        public PhoneInfoVM(Phone phone, QuestionContainer container, SupportContainer supportContainer)
        {
            _container = container;
            _supportContainer = supportContainer;

            Phone = phone;
            // InfoType is set once here; the public setter can change it later, and both command
            // CanExecute checks read it at query time.
            InfoType = Phone.IsTacOnly ? Type.ShowTac : Type.ShowNormal;
        }

        /// <summary>
        /// Runs lazily: for each category it flattens the nested question groups, sorts them by
        /// name and drops questions without a value. A category whose questions all lack values is
        /// skipped, so empty headers never reach the printout.
        /// </summary>
        public IEnumerable<IGrouping<string, QuestionValue>> QuestionValues
        {
            get
            {
                foreach (var questionCategory in _container)
                {
                    // Each element of a category is itself a sequence of questions, hence
                    // SelectMany to get one flat list.
                    var qList = questionCategory.SelectMany(q => q).OrderBy(q => q.Name);
                    // This is a deferred query; Any() runs it once and Category runs it again
                    // whenever it is enumerated, so GetQuestionValue is called more than once per
                    // question and can throw during either pass.
                    var values = qList.Select(GetQuestionValue).Where(v => v != null);

                    if (values.Any())
                    {
                        yield return new Category(questionCategory.Name, values);
                    }
                }
            }
        }

        /// <summary>
        /// Blocks are added in reading order: phone name, the support section only when it has
        /// items, then the phone information section.
        /// </summary>
        private void Print()
        {
            var doc = new FlowDocument();
            doc.Style = GetResource<Style>("FlowDocumentStyle");
            //create a title
            var title = new Paragraph(new Run(Phone.FullName));
            title.Style = GetResource<Style>("ParagraphBigTitleStyle");
            var supportTitle = new Paragraph(new Run(ResourceService.GetString("PHONEFILTER_SUPPORT_INFORMATION")));
            supportTitle.Style = GetResource<Style>("ParagraphMediumTitleStyle");
            var informationTitle = new Paragraph(new Run(ResourceService.GetString("PHONEFILTER_PHONE_INFORMATION")));
            informationTitle.Style = GetResource<Style>("ParagraphMediumTitleStyle");
            informationTitle.Margin = new Thickness(0, 10, 0, 0);

            //fill the flow document
            doc.Blocks.Add(title);
            var supportInformationTable = CreateSupportInformationTable();
            // CreateSupportInformationTable adds its row group only when at least one support item
            // exists, so an empty RowGroups means no support section is printed.
            if (supportInformationTable.RowGroups.Count > 0)
            {
                doc.Blocks.Add(supportTitle);
                doc.Blocks.Add(supportInformationTable);
            }
            
            doc.Blocks.Add(informationTitle);
            doc.Blocks.Add(CreatePhoneInformationTable());

            // create printer and start printing
            System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
            printDialog.UserPageRangeEnabled = true;

            
            // display the print dialog
            if (printDialog.ShowDialog() == true)
            {
                //To fit the page, we set the page height to the printable height minus five units
                doc.PageHeight = printDialog.PrintableAreaHeight - 5;
                //To fit the page, we set the page width and column width to the printable width, at most 600
                doc.PageWidth = doc.ColumnWidth = Math.Min(printDialog.PrintableAreaWidth, 600.0);
                // The second argument is the print job description, taken from a localized
                // resource.
                printDialog.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator,(ResourceService.GetString("PHONEFILTER_PHONE_DNA")));
            }
        }

        /// <summary>
        /// Looks the key up in application resources and casts it; a missing key or a resource of
        /// another type yields null, except for strings, where the key text itself is returned. For
        /// example, a missing "PhoneInfo_Feature" prints as "PhoneInfo_Feature", while a missing
        /// style leaves the element unstyled.
        /// </summary>
        private static T GetResource<T>(string keyName) where T : class
        {
            var resource = Application.Current.TryFindResource(keyName) as T;
            if (resource != null)
            {
                return resource;
            }

            if (typeof (T) == typeof (string))
            {
                // return the keyName as a fallback when no resource is found for the key
                return keyName as T;
            }
            return default(T);
        }

        /// <summary>
        /// Produces one row group per category: a header row spanning both columns with the
        /// category name, then one row per answer with the question name on the left and the value
        /// right-aligned, each underlined by a silver bottom border.
        /// </summary>
        private Table CreatePhoneInformationTable()
        {
            var table = CreateTable(2);

            TableRow row = null;
            TableCell cell;
            

            //add items
            foreach (var group in QuestionValues)
            {
                var questionsRowGroup = CreateInformationRowGroup(group.Key);

                foreach (var val in group)
                {
                    row = new TableRow();

                    //cell with question name
                    cell = new TableCell();
                    cell.BorderThickness = new Thickness(0, 0, 0, 1);
                    cell.BorderBrush = new SolidColorBrush(Colors.Silver);
                    cell.Blocks.Add(new Paragraph(new Run(val.QuestionName)));
                    row.Cells.Add(cell);

                    //cell with value
                    cell = new TableCell();
                    cell.BorderThickness = new Thickness(0, 0, 0, 1);
                    cell.BorderBrush = new SolidColorBrush(Colors.Silver);
                    cell.TextAlignment = TextAlignment.Right;
                    cell.Blocks.Add(new Paragraph(new Run(val.Value)));
                    row.Cells.Add(cell);

                    questionsRowGroup.Rows.Add(row);
                }

                table.RowGroups.Add(questionsRowGroup);
            }

            return table;
        }

        /// <summary>
        /// Columns get no width here; callers set widths where they need them.
        /// </summary>
        private Table CreateTable(int columns)
        {
            var table = new Table();
            table.Style = GetResource<Style>("TableStyle");

            for (int i = 0; i < columns; i++)
            {
                table.Columns.Add(new TableColumn());
            }
            return table;
        }

        /// <summary>
        /// The second column is fixed at 150 units so the Yes/No marks line up, and the first
        /// column takes the rest.
        /// </summary>
        private Table CreateSupportInformationTable()
        {
            var table = CreateTable(2);
            table.Columns[1].Width = new GridLength(150);
            var rowsGroup = CreateFeaturesTableRowGroup();

            foreach (var item in SupportItems)
            {
                rowsGroup.Rows.Add(CreateFeatureTableRow(item));
            }

            // The group always holds its header row, so more than one row means at least one
            // support item was added.
            if (rowsGroup.Rows.Count > 1)//skip first header row
            {
                table.RowGroups.Add(rowsGroup);
            }

            return table;
        }

        /// <summary>
        /// The category name is passed as a resource key; with no matching resource GetResource
        /// returns the name unchanged, so it is printed as-is. The span of 2 makes the header cover
        /// both columns.
        /// </summary>
        private TableRowGroup CreateInformationRowGroup(string name)
        {
            return CreateHeaderTableRowGroup(new List<ReportColumnMetadata>
                                                 {
                                                     new ReportColumnMetadata(name, "LeftCellStyle", 2)
                                                 });
        }

        private static TableRow CreateHeaderTableRow()
        {
            return new TableRow { Style = GetResource<Style>("TableRowHeaderStyle") };
        }

        private static TableRowGroup CreateFeaturesTableRowGroup()
        {
            return CreateHeaderTableRowGroup(new List<ReportColumnMetadata>
                                                   {
                                                       new ReportColumnMetadata("PhoneInfo_Feature", "LeftCellStyle"),
                                                       new ReportColumnMetadata("PhoneInfo_Supported", "RightCellStyle")
                                                   });
        }

        /// <summary>
        /// One header row is built with one title cell per metadata entry; a null list gives a
        /// header row with no cells.
        /// </summary>
        private static TableRowGroup CreateHeaderTableRowGroup(List<ReportColumnMetadata> columns)
        {
            var headerRowGroup = new TableRowGroup();
            var row = CreateHeaderTableRow();

            if (columns != null)
            {
                foreach (var column in columns)
                {
                    var cell = CreateTitleTableCell(column.StyleKey, column.ResourceName);
                    cell.ColumnSpan = column.ColumnSpan;
                    row.Cells.Add(cell);
                }
            }

            headerRowGroup.Rows.Add(row);
            return headerRowGroup;
        }

        /// <summary>
        /// The resource key goes through GetResource&lt;string&gt;, so an unresolved key is shown
        /// as literal text.
        /// </summary>
        private static TableCell CreateTitleTableCell(string style, string resourcekey)
        {
            var cell = new TableCell();

            cell.Style = GetResource<Style>(style);

            var sectionParagraph = new Paragraph(new Run(GetResource<string>(resourcekey)));
            cell.Blocks.Add(sectionParagraph);

            return cell;
        }

        /// <summary>
        /// Builds a two-cell row: the item name, then either a coloured Yes/No mark or plain data
        /// text depending on IsData.
        /// </summary>
        private static TableRow CreateFeatureTableRow(SupportItem value)
        {
            var row = new TableRow();
            var cell = new TableCell();
            cell.Style = GetResource<Style>("LeftCellStyle");

            cell.Blocks.Add(new Paragraph(new Run(value.Name)));
            row.Cells.Add(cell);

            cell = new TableCell();
            cell.Style = GetResource<Style>("RightCellStyle");


            var cellParagrapg = new Paragraph();

            // For supported items create V or X
            if (!value.IsData)
            {
                var bold = new Bold();

                // The glyph letter is chosen by Supported and drawn in the Marlett font, so the
                // letter shows as a symbol rather than as text.
                var span = new Span(new Run(value.Supported ? "a" : "r")) { FontFamily = new FontFamily("Marlett") };

                bold.Inlines.Add(span);

                // A leading asterisk marks merged items; for example Merged true and Supported
                // false gives "*No".
                string supportText = string.Format("{0}{1}", value.Merged ? "*" : string.Empty, value.Supported ? "Yes" : "No");

                // The colour is set on the whole cell, so both the glyph and the text take it:
                // green when supported, red otherwise.
                cell.Foreground = value.Supported ? new SolidColorBrush(Colors.Green) : new SolidColorBrush(Colors.Red);

                // UppercaseFirst only changes the first character, so with an asterisk first the
                // text is left as it is.
                bold.Inlines.Add(new Run(string.Format(" {0}", UppercaseFirst(supportText))));

                cellParagrapg.Inlines.Add(bold);
            }
            else
            {
                // For non boolean data just print the text
                cellParagrapg.Inlines.Add(new Run(value.Data));
            }

            cell.Blocks.Add(cellParagrapg);
            row.Cells.Add(cell);

            return row;
        }

        /// <summary>
        /// Null or empty input returns an empty string; otherwise only the first character is
        /// upper-cased, so "no" becomes "No".
        /// </summary>
        private static string UppercaseFirst(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            return Char.ToUpper(s[0]) + s.Substring(1);
        }

        public class QuestionValue
        {
            public QuestionValue(string questionName, string value)
            {
                QuestionName = questionName;
                Value = value;
            }

            public string QuestionName { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// Wraps a name and a sequence so a category can be returned where an IGrouping is
        /// expected; it enumerates the sequence as given, so a deferred query is re-run on each
        /// enumeration.
        /// </summary>
        public class Category : IGrouping<string, QuestionValue>
        {
            private readonly string _name;
            private readonly IEnumerable<QuestionValue> _values;

            public Category(string name, IEnumerable<QuestionValue> values)
            {
                _name = name;
                _values = values;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public IEnumerator<QuestionValue> GetEnumerator()
            {
                return _values.GetEnumerator();
            }

            public string Key
            {
                get { return _name; }
            }
        }

        /// <summary>
        /// Support items are keyed by the pair of the phone's AutoPk and FamilyId.
        /// </summary>
        public IEnumerable<SupportItem> SupportItems
        {
            get { return _supportContainer.GetForKey(new Tuple<int,int>(Phone.AutoPk, Phone.FamilyId)); }
        }

        public bool HasSupportItems
        {
            // Issues its own lookup instead of reusing SupportItems, building the same key again.
            get { return _supportContainer.GetForKey(new Tuple<int,int>(Phone.AutoPk,Phone.FamilyId)).Any(); }
        }

        /// <summary>
        /// Tests gallery, measurement and string questions in that order and returns null when the
        /// phone holds no value, which QuestionValues filters out. Any other question type throws,
        /// stopping the enumeration.
        /// </summary>
        private QuestionValue GetQuestionValue(IQuestion question)
        {
            if (question is IGalleryQuestion)
            {
                var groupQuestion = question as IGalleryQuestion;
                var val = Phone.GalleryValues.Get(groupQuestion);
                if (val == null) return null;
                return new QuestionValue(groupQuestion.Name, val.Name);
            }

            if (question is MeasurementQuestion)
            {
                var mQuestion = question as MeasurementQuestion;
                int? val = Phone.MeasurementsValues.Get(mQuestion);
                if (val == null) return null;
                // Measurements are whole numbers with a millimetre suffix; for example 145 becomes
                // "145mm".
                return new QuestionValue(mQuestion.Name, val + "mm");
            }

            if (question is StringQuestion)
            {
                StringQuestion stringQuestion = (StringQuestion)question;
                string val = Phone.StringValues.Get(stringQuestion);
                // An empty string counts as no answer, the same as null.
                if (string.IsNullOrEmpty(val)) return null;
                return new QuestionValue(stringQuestion.Name, val);
            }
            
            throw new ApplicationException(string.Format("Cant get data for {0}",question));
        }

        public ICommand ReportError
        {
            get
            {
                // A new command is created on each read; it opens a modal error report window and
                // can execute only in ShowNormal mode.
                return new ActionCommand(() => new ReportWindow(Phone, ReportVM.ReportType.Error).ShowDialog(), () => InfoType == Type.ShowNormal);
            }
        }

        public Visibility ButtonsPanelVisibility
        {
            get { return _buttonsPanelVisibility; }
            set
            {
                // Change notification is raised only when the value actually changes.
                if (_buttonsPanelVisibility != value)
                {
                    _buttonsPanelVisibility = value;
                    OnPropertyChanged("ButtonsPanelVisibility");
                }
            }
        }

        

        public ICommand PrintCommand
        {
            get
            {
                // The command parameter is ignored; each execution builds and prints a fresh
                // document.
                return new ActionCommand<object>(visual => Print());
            }
        }

        public ICommand ReportMissing
        {
            // Opens a modal window for reporting a phone that cannot be found, available only in
            // ShowTac mode.
            get { return new ActionCommand(() => new CantFindPhoneWindow(Phone).ShowDialog(), () => InfoType == Type.ShowTac); }
        }

        /// <summary>
        /// A plain auto-property with no change notification, so bindings are not told when it is
        /// reassigned.
        /// </summary>
        public Type InfoType { get; set; }
    }
}
