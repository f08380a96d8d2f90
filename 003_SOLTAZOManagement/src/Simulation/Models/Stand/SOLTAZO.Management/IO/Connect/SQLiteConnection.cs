/*
 * Connects to an existing SQLite file through System.Data.SQLite and adds a helper that indexes
 * the SurveyID column of a tree list table. If the index cannot be created, only a low-level
 * warning is issued, because the index merely speeds up reads.
 */
namespace SOLTAZO.Management.IO.Connect
{
    using System.Data.Common;
    using System.Data.SQLite;

    internal sealed class SQLiteDbConnection : DataConnection
    {
        public SQLiteDbConnection(string fullFilePath) : base(fullFilePath)
        {
        }

        public new SQLiteConnection Connection
        {
            get { return (SQLiteConnection)base.Connection; }
            set { base.Connection = value; }
        }

        protected override DbConnection GetConnection(string fullFilePath)
        {
            // FailIfMissing makes opening a nonexistent path fail instead of creating an empty
            // database.
            var builder = new SQLiteConnectionStringBuilder()
            {
                FailIfMissing = true,
                DataSource = fullFilePath
            };

            return new SQLiteConnection(builder.ConnectionString);
        }

        protected override DbDataAdapter GetDataAdapter(string sqlSelectCommand)
        {
            return new SQLiteDataAdapter(sqlSelectCommand, Connection);
        }

        public override void TreeList_CreateColumnIndex_SurvyID(string tableName)
        {
            // Doubling ']' keeps the name inside the brackets, so 'Trees]x' becomes [Trees]]x].
            string quotedTableName = tableName == null ? null : tableName.Replace("]", "]]");
            // IF NOT EXISTS lets this run repeatedly without error once the index exists.
            string sqlCmd =
"CREATE INDEX IF NOT EXISTS Index_SOLTAZO_TreeList_SurveyID\r\n" +
"ON [" + quotedTableName + "](SurveyID);";
            // Only SOLTAZOException is turned into a warning; other exception types still
            // propagate.
            try
            {
                RunSqlCommand(sqlCmd); 
            }
            catch(SOLTAZOException)
            {
                Dispatch.Warning(
                    "Database",
                    WarningLevel.Low,
                    2,
                    "Failed to create index on column SurveyID in table '{0}'. " +
                    "This may slow data retrieval for large tree lists.",
                    tableName);
            }
        }
    }
}
