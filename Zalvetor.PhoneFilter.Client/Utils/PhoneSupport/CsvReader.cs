/*
 * Parses CSV text into lines whose cells are read by header name, then builds one new object per
 * line through a caller-supplied configurator. The first line supplies the headers, carriage
 * returns are dropped and empty lines are skipped. Backslash-escaped commas become the placeholder
 * [!] before splitting, and the caller restores them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalvetor.PhoneFilter.Client.Utils.PhoneSupport
{
    class CsvReader
    {
        private List<Line> _lines = new List<Line>();

        public CsvReader(string csvFile)
        {
            var lines = csvFile.Replace("\r", "").Split('\n');
            var headers = lines.First().Split(',');
            foreach (var line in lines.Skip(1))
            {
                if (string.IsNullOrEmpty(line))
                {
                    // skip empty lines
                    continue;
                }

                var columns = line.Replace(@"\,", "[!]").Split(',');
                _lines.Add(new Line(columns, headers));
            }
        }

        internal class Line
        {
            private Dictionary<string, string> _columns = new Dictionary<string, string>();

            public Line(string[] columns, string[] headers)
            {
                for (int i = 0; i < columns.Length; ++i)
                {
                    // Cells pair with headers by position, so a line with more cells than headers
                    // throws here, and a repeated header name throws from Dictionary.Add.
                    _columns.Add(headers[i], columns[i]);
                }
            }

            public string this[string key]
            {
                get
                {
                    string val;
                    if (_columns.TryGetValue(key, out val))
                        return val;

                    // The message lists the line's cell values to identify the row.
                    throw new ArgumentException(string.Format("can't find key '{0}' for line {1}", key, string.Join(",", _columns.Values.ToArray())));
                }
            }
        }

        /// <summary>
        /// Runs lazily: each enumeration creates fresh objects and calls the configurator once per
        /// stored line.
        /// </summary>
        public IEnumerable<T> Read<T>(Action<T, Line> configurator)
            where T : new()
        {
            foreach (var line in _lines)
            {
                T t = new T();
                configurator(t, line);
                yield return t;
            }
        }

    }
}
