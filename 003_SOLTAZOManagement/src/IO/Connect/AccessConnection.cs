/*
 * Builds the ODBC connection for a Microsoft Access database file. The file extension selects the
 * Access ODBC driver, the full path becomes the Dbq entry, and the inherited constructor then
 * opens the connection.
 */
using System;
using System.Data.Odbc;
using System.IO;

namespace SOLTAZO.Management.IO.Connect
{
    /// <summary>
    /// A database source connection
    /// </summary>
    sealed class AccessConnection : OdbcDataConnection
    {
        #region constructor
        public AccessConnection(string fullFilePath) : base(fullFilePath) { }
        #endregion

        #region IDataSourceConnection implementations
        protected override System.Data.Common.DbConnection GetConnection(string fullFilePath)
        {
            var connectionStringBuilder = new OdbcConnectionStringBuilder();
            // The extension is lowercased first, so "Plots.MDB" is accepted. Any extension other
            // than .mdb or .accdb throws before a connection object is created.
            string extension = Path.GetExtension(fullFilePath).ToLower();
            if (extension == ".mdb" || extension == ".accdb")
            {
                connectionStringBuilder.Driver = "Microsoft Access Driver (*.mdb, *.accdb)";
            }
            else
            {
                throw new SOLTAZOException("Extension '{0}' not recognized. Failed to establish connection.", Path.GetExtension(fullFilePath));
            }
            connectionStringBuilder.Add("Dbq", fullFilePath);

            return new OdbcConnection(connectionStringBuilder.ConnectionString);
        }
        #endregion
    }
}
