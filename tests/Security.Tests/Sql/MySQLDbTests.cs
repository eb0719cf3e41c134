using System;
using System.Linq;
using MySql.Data.MySqlClient;
using Zalvetor.Common.Utils.SQL;
using Zalvetor.Common.Utils.SQL.MySQL;
using Xunit;

namespace Security.Tests.Sql
{
    public class MySQLDbTests
    {
        /// <summary>
        /// .ci/run sets SECURITY_TEST_MYSQL; the fallback is the same local database.
        /// </summary>
        private static readonly string ConnectionString = Environment.GetEnvironmentVariable("SECURITY_TEST_MYSQL")
            ?? "Server=127.0.0.1;Port=3306;Database=security_test;Uid=security_test;Pwd=security_test";

        [Fact]
        public void MySQLDbListsTableColumnsAndRowsWithTheirValues()
        {
            using (var connection = new MySqlConnection(ConnectionString))
            {
                connection.Open();
                // Dropping first lets reruns start empty, so Single() below finds exactly one row.
                connection.Execute("DROP TABLE IF EXISTS browse_test");
                connection.Execute("CREATE TABLE browse_test (id INT, name VARCHAR(20), made DATETIME, seen TIMESTAMP NULL, note VARCHAR(20) NULL)");
                var insert = new MySqlCommand("INSERT INTO browse_test VALUES (@id, @name, @made, @seen, NULL)", connection);
                insert.Parameters.AddWithValue("@id", 1);
                insert.Parameters.AddWithValue("@name", "Alpha");
                insert.Parameters.AddWithValue("@made", new DateTime(2020, 1, 2, 3, 4, 5));
                insert.Parameters.AddWithValue("@seen", new DateTime(2021, 6, 7, 8, 9, 10));
                insert.ExecuteNonQuery();
            }

            var db = new MySQLDb(ConnectionString);
            DbTable table = db.Tables["browse_test"];
            // Columns come back in CREATE TABLE order, with the display width the server reports
            // for INT.
            Assert.Equal(new[] { "id int(11)", "name varchar(20)", "made datetime", "seen timestamp", "note varchar(20)" },
                table.Columns.Select(c => c.Name + " " + c.Type));

            DbRow row = table.Single();
            Assert.Equal(1, row["id"]);
            Assert.Equal("Alpha", row["name"]);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), row["made"]);
            Assert.Equal(new DateTime(2021, 6, 7, 8, 9, 10), row["seen"]);
            // The note column was inserted as literal NULL and reads back as DBNull.Value.
            Assert.Equal(DBNull.Value, row["note"]);
            // db is never disposed, so its connection is closed here.
            db.Connection.Close();
        }

        [Fact]
        public void ReadRowsFreeTheConnectionAndAScalarWithNoRowIsNull()
        {
            using (var connection = new MySqlConnection(ConnectionString))
            {
                connection.Open();
                // Convert.ToInt32 keeps this independent of the integer type the server returns
                // for a literal.
                Assert.Equal(new[] { 1 }, connection.ReadEnumerable("SELECT 1 AS n").Select(r => Convert.ToInt32(r["n"])).ToArray());
                // First() stops reading early; the next command on this connection only works if
                // that reader was released.
                Assert.Equal(2, connection.ReadEnumerable("SELECT 2 UNION SELECT 3").Select(r => Convert.ToInt32(r.GetValue(0))).First());
                // The scalar comes back as a string, and a query with no row gives null rather
                // than DBNull.
                Assert.Equal("4", connection.ExecuteScalar("SELECT 4"));
                Assert.Null(connection.ExecuteScalar("SELECT 5 FROM DUAL WHERE 1 = 0"));
            }
        }
    }
}
