/*
 * Loads a database's table list and column schema at construction, then runs SQL queries lazily,
 * returning each result row as a name-to-value dictionary. The constructor opens the connection
 * only if it is Closed, then builds one DbTable per name from GetTableNames. Each DbTable calls
 * back into GetTableColumns. Because all of this happens inside the base constructor, the subclass
 * overrides run before the subclass's own constructor body. Sql is the single row reader, and
 * DbTable enumeration also goes through it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Zalvetor.Common.Utils.SQL
{
    public abstract class AbstractDb : IEnumerable<DbTable>
    {
        /// <summary>
        /// Holds tables in the order GetTableNames yielded them; _tablesIndex maps each name to the
        /// same DbTable instance.
        /// </summary>
        readonly List<DbTable> _tables = new List<DbTable>();
        readonly Dictionary<string, DbTable> _tablesIndex = new Dictionary<string, DbTable>();
        public IDbConnection Connection { get; private set; }

        public Dictionary<string, DbTable> Tables { get { return this._tablesIndex; } }
        
        protected AbstractDb(IDbConnection connection)
        {
            this.Connection = connection;
            // Only a Closed connection is opened; any other state is left unchanged.
            if (this.Connection.State == ConnectionState.Closed)
                this.Connection.Open();
            BuildTables();
        }

        void BuildTables()
        {
            foreach (var tableName in GetTableNames())
            {
                var table = new DbTable(tableName, this);
                _tables.Add(table);
                // Dictionary.Add throws on a repeated name, so table names must be distinct; by
                // then the duplicate has already been appended to _tables.
                _tablesIndex.Add(table.Name, table);
            }
        }
                
        #region IEnumerable<DbTable> Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<DbTable> GetEnumerator()
        {
            return _tables.GetEnumerator();
        }
        #endregion
        
        public DbTable this[string tableName]
        {
            // An unknown name throws KeyNotFoundException rather than returning null.
            get { return _tablesIndex[tableName]; }
        }        
        
        abstract protected IEnumerable<string> GetTableNames();

        public override string ToString()
        {
            // For tables "a" and "b" this yields "[DB Tables(2): [a,b]]".
            return string.Format("[DB Tables({0}): [{1}]]", _tables.Count, string.Join(",", _tables.Select(t => t.Name).ToArray()));
        }

        public string Describe()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var t in _tables)
            {
                sb.AppendFormat("\nTable {0}:", t.Name);
                foreach (var c in t.Columns)
                    sb.AppendFormat("\n\t{0} ({1})", c.Name, c.Type);
                sb.Append("\n");
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Copies every column of the reader's current record into a fresh DbRow, so rows stay
        /// usable after the reader advances; duplicate column names in one result make Add throw.
        /// </summary>
        static DbRow ReadRow(IDataReader reader)
        {
            var row = new DbRow();
            for (var i = 0; i < reader.FieldCount; ++i)
            {
                // Special handling of DateTime fields
                if (reader.GetDataTypeName(i) == "TIMESTAMP" && !reader.IsDBNull(i))
                    row.Add(reader.GetName(i), reader.GetDateTime(i));
                else
                    row.Add(reader.GetName(i), reader.GetValue(i));
            }
            return row;
        }
                
        /// <summary>
        /// Deferred: the query runs on the first MoveNext, and the reader is disposed when
        /// enumeration finishes or the loop exits early.
        /// </summary>
        public IEnumerable<DbRow> Sql(string sql)
        {
            using (var reader = Connection.Read(sql))
            {
                while (reader.Read())
                    yield return AbstractDb.ReadRow(reader);
            }
        }

        public abstract string QualifyName(string name);
        /// <summary>
        /// Called from each DbTable constructor, which runs while AbstractDb's constructor is still
        /// executing.
        /// </summary>
        public abstract IEnumerable<DbTable.Column> GetTableColumns(string tableName);
    }
}
