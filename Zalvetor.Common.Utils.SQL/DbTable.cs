/*
 * Describes one table: its columns are loaded once from the owning database at construction, and
 * its rows are fetched afresh on every enumeration. The owning database supplies both the column
 * list and the qualified table name used in the SELECT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace Zalvetor.Common.Utils.SQL
{
    public class DbTable : IEnumerable<DbRow>
    {
        private readonly AbstractDb _db;

        public string Name { get; private set; }
        public List<Column> Columns { get; private set; }
        
        public DbTable(string tableName, AbstractDb db)
        {
            this.Name = tableName;
            this._db = db;
            this.Columns = new List<Column>();
            // Runs during AbstractDb's constructor, so it relies on GetTableColumns working before
            // the subclass constructor body has run.
            this.BuildColumns();
        }

        void BuildColumns()
        {
            Columns.AddRange(_db.GetTableColumns(this.Name));
        }
        
        #region IEnumerable<DbRow> Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<DbRow> GetEnumerator()
        {
            // A new query is issued on every enumeration; if QualifyName returns "[Users]", the
            // text is "SELECT * FROM [Users]".
            var query = string.Format("SELECT * FROM {0}", _db.QualifyName(Name));
            return _db.Sql(query).GetEnumerator();
        }

        #endregion

        public override string ToString()
        {
            return string.Format("[SQTable '{0}'  Columns({1}): [{2}]]", Name, Columns.Count,
                string.Join(",", Columns.Select(c => c.Name).ToArray()));
        }

        /// <summary>
        /// A column's name and type string exactly as GetTableColumns reported them; both are fixed
        /// after construction.
        /// </summary>
        public class Column
        {
            public override string ToString()
            {
                return string.Format("[Column '{0}' ({1})]", Name, Type);
            }

            public Column(string name, string type)
            {
                this.Name = name;
                this.Type = type;
            }

            public string Name { get; private set; }
            public string Type { get; private set; }
        }
    }
}
