// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which has no build for this machine.
// The classes hand their work on to SQLite through Mono.Data.Sqlite: the connection string's
// Data Source names the database file, and each statement is turned from the SQL CE forms the
// program and NPoco's SQL CE dialect use into SQLite's before it runs.
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Only Data Source is handed on to SQLite, so other keys such as Password are ignored in this
    /// stub, while SQL Server Compact uses them when it opens the database file.
    /// </summary>
    public class SqlCeConnection : DbConnection
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();
        private string connectionString = "";

        public SqlCeConnection() { }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get => connectionString;
            set
            {
                connectionString = value ?? "";
                var parsed = new DbConnectionStringBuilder { ConnectionString = connectionString };
                Inner.ConnectionString = new SqliteConnectionStringBuilder { DataSource = (string)parsed["Data Source"] }.ToString();
            }
        }

        public override string Database => "";
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void Open() => Inner.Open();
        public override void Close() => Inner.Close();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new SqlCeTransaction(this, Inner.BeginTransaction(isolationLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SqlCeTransaction : DbTransaction
    {
        internal readonly SqliteTransaction Inner;
        private readonly SqlCeConnection connection;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Empty in this stub: it has only what DbDataAdapter gives, while SQL Server Compact's adapter
    /// also has constructors that take a command, or a select text with a connection.
    /// </summary>
    public class SqlCeDataAdapter : DbDataAdapter
    {
    }

    public class SqlCeCommand : DbCommand
    {
        private readonly SqliteCommand inner = new SqliteCommand();
        private SqlCeConnection connection;
        private SqlCeTransaction transaction;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get => inner.CommandTimeout; set => inner.CommandTimeout = value; }
        public override CommandType CommandType { get => inner.CommandType; set => inner.CommandType = value; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get => inner.UpdatedRowSource; set => inner.UpdatedRowSource = value; }
        protected override DbParameterCollection DbParameterCollection => inner.Parameters;

        protected override DbConnection DbConnection
        {
            get => connection;
            set
            {
                connection = (SqlCeConnection)value;
                inner.Connection = connection?.Inner;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get => transaction;
            set
            {
                transaction = (SqlCeTransaction)value;
                inner.Transaction = transaction?.Inner;
            }
        }

        public override void Cancel() => inner.Cancel();
        /// <summary>
        /// Does nothing in this stub, while SQL Server Compact makes a prepared version of the
        /// command on the data source.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => inner.CreateParameter();

        /// <summary>
        /// A statement with nothing left to do in SQLite (a key added to an existing table) runs
        /// as no statement and changes no row.
        /// </summary>
        public override int ExecuteNonQuery()
        {
            inner.CommandText = Translate(CommandText);
            return inner.CommandText.Length == 0 ? 0 : inner.ExecuteNonQuery();
        }

        /// <summary>
        /// SQLite counts and ids are 64-bit; SQL CE gives them as int.
        /// </summary>
        public override object ExecuteScalar()
        {
            inner.CommandText = Translate(CommandText);
            var result = inner.ExecuteScalar();
            return result is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : result;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            inner.CommandText = Translate(CommandText);
            return inner.ExecuteReader(behavior);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }

        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        private static readonly Regex StringLiteral = new Regex(@"'(?:[^']|'')*'", Options);
        // An IDENTITY column becomes SQLite's autoincrement key ...
        private static readonly Regex IdentityColumn = new Regex(@"(\[?\w+\]?)\s+int\s+(?:not\s+null\s+)?identity\s*\(\s*1\s*,\s*1\s*\)(?:\s+not\s+null)?", Options);
        // ... so the keys SQL CE adds to the table afterwards have nothing left to do.
        private static readonly Regex AddKey = new Regex(@"^\s*alter\s+table\s+\S+\s+add\s+(?:constraint\s*\[?\w+\]?\s*)?(?:primary|foreign)\s+key", Options);
        private static readonly Regex Top = new Regex(@"\btop\s*\(\s*(\d+)\s*\)", Options);

        /// <summary>
        /// Turns a SQL CE statement into SQLite's: IDENTITY columns, N'…' strings, getdate(),
        /// top(n), + joining strings, delete and insert without from and into, and @@IDENTITY.
        /// String literals themselves are left as they are.
        /// </summary>
        private static string Translate(string sql)
        {
            // The key is never made here, because the statement becomes an empty one, while SQL
            // Server Compact adds the primary or foreign key to the table.
            if (AddKey.IsMatch(sql))
                return "";
            var literals = StringLiteral.Matches(sql);
            var output = new StringBuilder();
            string limit = null;
            int position = 0;
            for (int i = 0; i <= literals.Count; i++)
            {
                int end = i < literals.Count ? literals[i].Index : sql.Length;
                string code = sql.Substring(position, end - position);
                bool literalBefore = i > 0;
                bool literalAfter = i < literals.Count;
                if (literalAfter)
                {
                    code = Regex.Replace(code, @"(?<![\w\]@])N$", "", Options);
                    code = Regex.Replace(code, @"\+(\s*)$", "||$1", Options);
                }
                if (literalBefore)
                    code = Regex.Replace(code, @"^(\s*)\+", "$1||", Options);
                if (i == 0)
                {
                    code = Regex.Replace(code, @"^(\s*)delete\s+(?!from\b)", "$1delete from ", Options);
                    code = Regex.Replace(code, @"^(\s*)insert\s+(?!into\b)", "$1insert into ", Options);
                }
                code = IdentityColumn.Replace(code, "$1 INTEGER PRIMARY KEY AUTOINCREMENT");
                code = Regex.Replace(code, @"\bgetdate\s*\(\s*\)", "datetime('now','localtime')", Options);
                code = Regex.Replace(code, @"@@IDENTITY\b", "last_insert_rowid()", Options);
                var top = Top.Match(code);
                if (top.Success)
                {
                    limit = top.Groups[1].Value;
                    code = Top.Replace(code, "", 1);
                }
                output.Append(code);
                if (literalAfter)
                    output.Append(literals[i].Value);
                position = literalAfter ? literals[i].Index + literals[i].Length : sql.Length;
            }
            var result = output.ToString();
            if (limit != null)
                result = result.TrimEnd().TrimEnd(';') + " LIMIT " + limit;
            return result;
        }
    }
}
