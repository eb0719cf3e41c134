/*
 * Base class for report view models. Its save command opens a save dialog, passes the chosen path
 * to the subclass's GenerateReport and then raises Close so the view can shut. Subclasses decide
 * when saving is allowed and build their text from shared section writers, which append headed
 * blocks of "key:\tvalue" lines to a StringBuilder. SelectedPhone and Notes raise property-change
 * notifications for binding.
 */
using System;
using System.Text;
using System.Windows.Input;
using Zalvetor.Common.Utils.WPF.MVVM;
using Zalvetor.Common.Utils.WPF.Commands;
using Zalvetor.PhoneFilter.Data;
using Zalvetor.PhoneFilter.Data.Matching;
using Microsoft.Win32;
using System.Windows;
using Zalvetor.Common.Services.Interfaces;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Client.ViewModels
{
    public abstract class ReportBaseVM : BaseVM
    {
        #region Events

        public event EventHandler Close;

        public void OnClose()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler handler = Close;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        #endregion        

        #region Properties

        private Phone _selectedPhone;

        public Phone SelectedPhone
        {
            get { return _selectedPhone; }
            set
            {
                _selectedPhone = value;
                OnPropertyChanged("SelectedPhone");
            }
        }

        private string _notes;

        public string Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                OnPropertyChanged("Notes");
            }
        }

        #endregion
        
        public virtual ICommand SaveReportCommand
        {
            // Each read builds a new command that pairs the save action with the subclass's
            // InternalCanSaveReport rule.
            get { return new ActionCommand(InternalSaveReport, InternalCanSaveReport); }
        }
        
        private void InternalSaveReport()
        {
            var saveFileDialog = new SaveFileDialog
                                     {
                                         Title = ResourceService.GetString("ReportWindow_SaveReportFile"),
                                         Filter = "PhoneDetective report file (*.txt)|*.txt",
                                         DefaultExt = ".txt"
                                     };

            bool? dialogResult = saveFileDialog.ShowDialog();

            // ShowDialog returns a nullable bool; false or null leaves the window open and writes
            // nothing.
            if (dialogResult == true)
            {
                GenerateReport(saveFileDialog.FileName);
                // Runs only after GenerateReport returns; if writing the file throws, Close is not
                // raised.
                OnClose();
            }
        }

        /// <summary>
        /// Writes the report to the given file.
        /// </summary>
        /// <param name="outputPath"></param>
        protected abstract void GenerateReport(string outputPath);
        
        protected void WritePhoneInformation(Phone p, StringBuilder builder)
        {
            // A null phone adds nothing, not even the heading.
            if (p == null) return;

            builder.AppendLine("PHONE INFORMATION:\r\n------------------------------");
           
            WriteTuple("Vendor", p.Vendor, builder);
            WriteTuple("Model", p.Model, builder);            
            WriteTuple("FamilyId", p.FamilyId.ToString(), builder);
            WriteTuple("AutoPk", p.AutoPk.ToString(), builder);
            WriteTuple("Id", p.Id.ToString(), builder);
            WriteTuple("Type", p.Type.ToString(), builder);

            // The trailing blank lines separate this block from the next section.
            builder.AppendLine("\r\n\r\n");
        }

        protected static void WriteTuple(string key, string val, StringBuilder builder)
        {
            // A null value formats as empty, so WriteTuple("Url", null, b) appends "Url:\t"
            // followed by a line break.
            builder.AppendLine(string.Format("{0}:\t{1}", key, val));
        }

        protected void WriteVersionInformation(StringBuilder builder)
        {
            // Resolves the application service on each call; its Version supplies the version
            // line.
            var app = Common.Services.Infrastructure.ServiceManager.Get<IApplicationService>();

            builder.AppendLine("PHONE DETECTIVE VERSION INFO:\r\n-------------------------");
            WriteTuple("Version", app.Version.ToString(), builder);
            WriteTuple("Supported Phones", App.SupportedPhonesNumber.ToString(), builder);
            
            builder.AppendLine("\r\n\r\n");
        }

        protected void WriteUserNote(StringBuilder builder)
        {
            builder.AppendLine("USER NOTES:\r\n-------------------------");
            // Null Notes append only a line break, which leaves the section empty.
            builder.AppendLine(Notes);
        }

        protected ReportBaseVM()
        {            
        }

        protected abstract bool InternalCanSaveReport();
    }
}
