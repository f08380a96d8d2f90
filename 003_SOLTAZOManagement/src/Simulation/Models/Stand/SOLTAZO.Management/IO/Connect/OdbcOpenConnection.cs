/*
 * Generic ODBC and OLE DB connections that take a ready connection string and plug
 * provider-specific objects into DataConnection. GetConnection creates the provider's connection,
 * and GetDataAdapter builds an adapter bound to the current Connection. Subclasses such as the
 * Access ones replace GetConnection so that it builds the string from a file path.
 */
namespace SOLTAZO.Management.IO.Connect
{
    using System.Data.Common;
    using System.Data.Odbc;
    using System.Data.OleDb;

    internal class OdbcDataConnection : DataConnection
    {
        public OdbcDataConnection(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// Hides the base property with a typed view; the cast throws InvalidCastException if the
        /// base holds a connection from another provider.
        /// </summary>
        public new OdbcConnection Connection
        {
            get { return (OdbcConnection)base.Connection; }
            set { base.Connection = value; }
        }

        protected override DbConnection GetConnection(string connectionString)
        {
            return new OdbcConnection(connectionString);
        }

        protected override DbDataAdapter GetDataAdapter(string sqlSelectCommand)
        {
            return new OdbcDataAdapter(sqlSelectCommand, Connection);
        }
    }

    internal class OleDataConnection : DataConnection
    {
        public OleDataConnection(string connectionString) : base(connectionString)
        {
        }

        public new OleDbConnection Connection
        {
            get { return (OleDbConnection)base.Connection; }
            set { base.Connection = value; }
        }

        protected override DbConnection GetConnection(string connectionString)
        {
            return new OleDbConnection(connectionString);
        }

    
        protected override DbDataAdapter GetDataAdapter(string sqlSelectCommand)
        {
            return new OleDbDataAdapter(sqlSelectCommand, Connection);
        }
    }
}
