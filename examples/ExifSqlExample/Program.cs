using System;
using System.IO;
using System.Linq;
using LorroTix.IO.Metadata;
using Zalvetor.Common.Utils.SQL;
using Zalvetor.Common.Utils.SQL.MySQL;

namespace ExifSqlExample
{
    /// <summary>
    /// Given a JPEG path, prints the EXIF tags that ExifReader finds; given a MySQL/MariaDB
    /// connection string, lists the tables and the rows of one table (the first, or the one named).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: ExifSqlExample <photo.jpg> | <connection string> [table]");
                return 1;
            }

            if (File.Exists(args[0]))
            {
                using (var reader = new ExifReader(args[0]))
                {
                    foreach (var tag in reader.GetAllExistingData())
                    {
                        Console.WriteLine("{0}: {1}", tag.Key, tag.Value);
                    }
                }
                return 0;
            }

            var db = new MySQLDb(args[0]);
            Console.WriteLine(db.Describe());
            DbTable table = args.Length > 1 ? db[args[1]] : db.FirstOrDefault();
            if (table != null)
            {
                foreach (DbRow row in table)
                {
                    Console.WriteLine(row);
                }
            }
            db.Connection.Close();
            return 0;
        }
    }
}
