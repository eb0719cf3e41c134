using System.Collections.Generic;
using System.Text;
using System.Data;

namespace Zalvetor.Common.Utils.SQL
{
    public static class ReaderExtensions
    {
        public static IDataReader Read(this IDbConnection connection, string sql)
        {
            IDbCommand c = connection.CreateCommand();
            c.CommandText = sql;
            // The command is not disposed and the caller owns the returned reader, which must be
            // disposed to free the connection for other commands.
            return c.ExecuteReader();
        }
        
        public static IEnumerable<IDataRecord> ReadEnumerable(this IDbConnection connection, string sql)
        {
            // The same reader object is yielded for every row, so each record is only valid until
            // the next MoveNext; copy values out before advancing. The reader is disposed when
            // enumeration finishes or the foreach is left early.
            using (var reader = ReaderExtensions.Read(connection, sql))
                while(reader.Read())
                    yield return reader;            
        }
        
        public static string GetString(this IDataReader reader, string column)
        {
            // Throws if the column name is unknown or the value is DBNull.
            return reader.GetString(reader.GetOrdinal(column));
        }
        
        public static void Execute(this IDbConnection connection, string sql)
        {
            using (IDbCommand c = connection.CreateCommand())
            {
                c.CommandText = sql;
                c.ExecuteNonQuery();
            }
        }
        
        public static object GetValue(this IDataRecord record, string colName)
        {
            var ordinal = record.GetOrdinal(colName);
            return record.GetValue(ordinal);
        }
        
        public static T GetValue<T>(this IDataRecord record, string colName)
        {
            // Unboxing cast: T must match the stored type exactly (an Int32 column cannot be read
            // as long), and DBNull fails for any T but object.
            return (T)record.GetValue(colName);
        }
        
        public static string ExecuteScalar(this IDbConnection connection, string sql)
        {
            using (var c = connection.CreateCommand())
            {
                c.CommandText = sql;
                // A query returning no rows gives null; a DBNull first column gives "".
                var value = c.ExecuteScalar();
                return value == null ? null : value.ToString();
            }
        }

    }
}
