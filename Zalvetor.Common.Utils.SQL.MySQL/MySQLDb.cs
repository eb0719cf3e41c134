/*
 * Gives the shared database class a MySQL connection, lists tables with SHOW TABLES, quotes
 * identifiers in backticks, and reads each column's name and type with DESCRIBE.
 */
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;

namespace Zalvetor.Common.Utils.SQL.MySQL
{
    public class MySQLDb : AbstractDb
    {
        #region C'tor

        public MySQLDb(string connectionString) : base(new MySqlConnection(connectionString))
        {
                
        }

        #endregion

        #region Abstract db

        protected override IEnumerable<string> GetTableNames()
        {
            List<string> tableNames = new List<string>();
            using ( IDataReader r = Connection.Read("show tables;"))
            {
                while (r.Read())
                {
                    // Each SHOW TABLES row holds the table name in column 0.
                    tableNames.Add(r.GetString(0));
                }
            }
            return tableNames;
        }

        public override string QualifyName(string name)
        {
            // Each backtick is doubled so it stays inside the quoted identifier: a`b becomes
            // `a``b`, and null becomes empty backticks.
            return "`" + (name ?? string.Empty).Replace("`", "``") + "`";
        }

        public override IEnumerable<DbTable.Column> GetTableColumns(string tableName)
        {
            List<DbTable.Column> columns = new List<DbTable.Column>();
            // The table name is escaped the same way as in QualifyName before going into the
            // DESCRIBE statement.
            using (IDataReader columnReader = Connection.Read(string.Format(@"DESCRIBE `{0}`", (tableName ?? string.Empty).Replace("`", "``"))))
            {
                while (columnReader.Read())
                {
                    columns.Add(new DbTable.Column(columnReader.GetString("Field"), columnReader.GetString("Type")));
                }
            }
            return columns;
        }

        #endregion
    }
}
