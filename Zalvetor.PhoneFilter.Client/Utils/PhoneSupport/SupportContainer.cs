/*
 * Loads per-phone support details from capabilities.csv in the application's run folder and serves
 * them grouped by a (model_id, family_id) key. Each CSV row becomes one SupportItem per listed
 * column: Y or N cells set Supported, and any other cell becomes Data text. Later rows with an
 * already-seen key are merged into the first row's items, and display names come from application
 * resources when a matching entry exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using Common.Resources;

namespace Zalvetor.PhoneFilter.Client.Utils.PhoneSupport
{
    public class SupportContainer
    {
        private static string[] _columns = 

            new string[]
                {
                    "phonebook_read",
                    "pictures_read",
                    "ringtones_read",
                    "audio_read",
                    "video_read",
                    "sms_read",
                    "cal_read",
                    "call_logs_read",
                    "CableSupported",
                    "IrdaSupported",
                    "BTSupported",
                    "memcard_read",
                    "cable_names",
                    "sim_support",
                    "using_client",
                };

        /// <summary>
        /// Groups by each item's Key tuple; only items from the first row per key are added here.
        /// </summary>
        private readonly AutoGroupingCollection<Tuple<int, int>, SupportItem> _items = new AutoGroupingCollection<Tuple<int, int>, SupportItem>(si => si.Key);

        public SupportContainer()
        {
            LoadItems();
        }

        private void LoadItems()
        {
            string capabilitiesPath = Path.Combine(App.RunPath, "capabilities.csv");
            string csv = File.ReadAllText(capabilitiesPath);

            var csvReader = new CsvReader(csv);

            var keyToItems = new Dictionary<Tuple<int, int>, List<SupportItem>>();

            // Read creates an empty list per row and ReadLine fills it, so all items in a row
            // share one key and items[0] carries it.
            foreach (var items in csvReader.Read<List<SupportItem>>(ReadLine))
            {
                var key = items[0].Key;

                List<SupportItem> existing;
                if (!keyToItems.TryGetValue(key, out existing))
                {
                    // insert supported item with new key
                    keyToItems.Add(key, items);
                    foreach (var item in items)
                    {
                        _items.Add(item);
                    }
                }
                else
                {
                    // update existing 
                    foreach (var item in items)
                    {
                        // Both rows are built from the same column list, so a matching name is
                        // expected; First throws if none matches.
                        var merged = existing.First(c => c.Name == item.Name);
                        if (merged.Supported != item.Supported)
                        {
                            // Support is OR-ed: existing N with new Y becomes true, and existing Y
                            // with new N stays true, but both cases are flagged as Merged.
                            merged.Supported |= item.Supported;
                            merged.Merged = true;
                        }
                    }
                }
            }
        }

        private void ReadLine(List<SupportItem> items, CsvReader.Line line)
        {
            // int.Parse throws if either id cell isn't an integer.
            var key = new Tuple<int, int>(int.Parse(line["model_id"]), int.Parse(line["family_id"]));

            foreach (var column in _columns)
            {
                var cell = line[column];

                SupportItem item = new SupportItem
                                        {
                                            Key = key, 
                                            Name = GetName(column),
                                        };

                // Only exact Y or N counts as a flag; any other text, including an empty cell,
                // goes to Data and leaves Supported at its default.
                if (cell == "Y" || cell == "N")
                {
                    item.Supported = cell == "Y";
                }
                else
                {
                    // Restores the commas that CsvReader swapped for [!], then strips surrounding
                    // spaces and quotes.
                    item.Data = cell.Replace("[!]", ",").Trim(new[] { ' ', '"' });
                }

                items.Add(item);
            }
        }

        private string GetName(string column)
        {
            var key = "SupportContainer_Items_" + column;

            // For example, the column sms_read looks up SupportContainer_Items_sms_read and falls
            // back to the raw column name.
            if (Application.Current.Resources.Contains(key))
                return Application.Current.FindResource(key) as string;

            return column;
        }

        public IEnumerable<SupportItem> GetForKey(Tuple<int, int> key)
        {
            // An unknown key yields an empty sequence, since the grouping indexer creates an empty
            // group.
            return _items[key].OrderBy(s => s.Name);
        }
    }
}
