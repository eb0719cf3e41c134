/*
 * Turns the license log file into a readable history of earlier dongles for a read-only window.
 * LoadData reads the whole log and reverses it so the newest line comes first. It then formats
 * each well-formed entry as a block of type, serial, derived ID and time. A missing, empty or
 * unreadable log produces a short status text instead. The text is set without a change
 * notification, so LoadData has to run before the view binds to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Zalvetor.Common.Utils.WPF.Commands;
using Zalvetor.Common.Utils.WPF.MVVM;
using Common.Licensing.Sources.HaspDongle;

namespace Common.Licensing.UI
{
    class PreviousDonglesVM : BaseVM
    {
        private string _previousDonglesData;

        public PreviousDonglesVM()
        {
            _previousDonglesData = string.Empty;
        }

        public void LoadData()
        {
            bool error = false;

            try
            {
                string path = LicenseService.Instance.GetLicenseLogFile();

                if (!File.Exists(path))
                {
                    _previousDonglesData = "Dongle Log does not exists";
                    return;
                }

                using (StreamReader file = new StreamReader(File.OpenRead(path)))
                {
                    // An empty file is caught from the stream length before reading, so it gets
                    // its own message; a file that holds only malformed lines produces an empty
                    // string instead.
                    if(file.BaseStream.Length == 0)
                    {
                        _previousDonglesData = "Dongle Log is empty";
                        return;
                    }

                    // Lines are pushed onto a stack so that enumerating it yields them last to
                    // first, which puts the most recent entries at the top of the output.
                    Stack<string> stack = new Stack<string>();
                    string line;
                    while ((line = file.ReadLine()) != null)
                    {
                        stack.Push(line);
                    }

                    StringBuilder sb = new StringBuilder();

                    foreach (string str in stack)
                    {
                        string[] parts = str.Split('|');
                        // Only lines with exactly three pipe-separated fields are shown:
                        // "HASP|12345|time" becomes a Type, Serial, ID and Time block, while a
                        // line with two or four fields is skipped.
                        if (parts.Length == 3)
                        {
                            sb.AppendLine(string.Format("Type: {0}", parts[0]));
                            sb.AppendLine(string.Format("Serial: {0}", parts[1]));
                            // The ID is not stored in the log; it is derived from the serial by
                            // the dongle source's helper.
                            sb.AppendLine(string.Format("ID: {0}", HaspDongleSource.BuildDongleID(parts[1])));
                            sb.AppendLine(string.Format("Time: {0}", parts[2]));
                            sb.Append(Environment.NewLine);
                            sb.Append(Environment.NewLine);
                        }
                    }

                    _previousDonglesData = sb.ToString();
                }
            }
            catch (Exception ex)
            {
                LogService.Instance.WriteError(ex);
                // Any failure while opening, reading or formatting is logged and then replaced by
                // a fixed message after the try block, overwriting whatever text was there.
                error = true;
            }

            if (error)
            {
                _previousDonglesData = "Failed to read the Dongle Log";
            }
        }

        public string PreviousDonglesData
        {
            get
            {
                return _previousDonglesData;
            }
        }

        public ICommand CopyAll
        {
            get
            {
                // A new command is created on each read of this property; it copies whatever text
                // LoadData last produced.
                return new ActionCommand(() =>
                {
                    Clipboard.SetText(PreviousDonglesData);
                });
            }
        }
    }
}
