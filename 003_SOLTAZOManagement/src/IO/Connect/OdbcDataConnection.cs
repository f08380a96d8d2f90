/*
 * Generic ODBC connection. The connection string is passed unchanged to OdbcConnection, and
 * GetTable loads a named DataTable through an OdbcDataAdapter on that connection, either with its
 * rows or with column definitions only. ConnectTo creates this class for any connect text
 * containing '='.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace SOLTAZO.Management.IO.Connect
{
    class OdbcDataConnection : DataConnection
    {
        #region constructor
        public OdbcDataConnection(string connectionString) : base(connectionString) { }
        #endregion

        #region properties
        /// <summary>
        /// Hides the base property with a typed view of the same stored object. The cast holds
        /// because GetConnection here and in AccessConnection returns an OdbcConnection.
        /// </summary>
        new public OdbcConnection Connection
        {
            get { return (OdbcConnection)base.Connection; }
            set { base.Connection = value; }
        }
        #endregion

        #region IDataSourceConnection implementations
        protected override System.Data.Common.DbConnection GetConnection(string connectionString)
        {
            return new OdbcConnection(connectionString);
        }

        public override DataTable GetTable(string name, string selectCommand, bool getRecords = true)
        {
            try
            {
                var adapter = new OdbcDataAdapter(selectCommand, Connection);
                var table = new DataTable(name);

                // With getRecords false, FillSchema adds only the source's columns and keys, with
                // no rows.
                if (getRecords) adapter.Fill(table);
                else adapter.FillSchema(table, SchemaType.Source);

                // A table with no columns is treated as a missing table or a bad SELECT.
                if (table.Columns.Count == 0)
                {
                    throw new SOLTAZOException("Could not retrieve table '{0}' from data connection.\r\n" +
                                            "The table probably does not exist (check spelling), or this SQL SELECT Command is wrong:\r\n {1}",
                                            name, selectCommand);
                }
                return table;
            }
            catch (SOLTAZOException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SOLTAZOException("Could not retrieve table '{0}'. Possibly invalid SQL SELECT Command:\r\n {1}", ex, name, selectCommand);
            }
        }
        #endregion
    }
}
