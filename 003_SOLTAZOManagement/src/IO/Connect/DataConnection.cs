/*
 * Wraps a database connection that opens as soon as it is constructed. The constructor stores the
 * connect info and calls Connect, which gets a DbConnection from the subclass's GetConnection,
 * opens it and turns failures into SOLTAZOException. ExecuteReader calls ReOpen before each query,
 * so a closed connection is reopened or rebuilt from the stored info. ConnectTo picks the class:
 * text containing '=' becomes an ODBC connection string, and anything else must be an .mdb or
 * .accdb path. Connection strings pass through HidePassword before they appear in messages.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace SOLTAZO.Management.IO.Connect
{
    /// <summary>
    /// A database source connection
    /// </summary>
    internal abstract class DataConnection : IConnection, IDisposable
    {
        #region constructors
        public DataConnection(string connectInfo)
        {
            ConnectionInfo = connectInfo;
            // Connect runs from this base constructor before any derived constructor body.
            // GetConnection overrides may therefore use only their argument, not fields of the
            // derived class.
            Connect(connectInfo);
        }
        #endregion

        #region IDataSourceConnection implementations
        public string ConnectionInfo { get; private set; }
        /// <summary>
        /// A connection that exists but is Closed, Broken or still Connecting counts as not
        /// connected, which makes ReOpen try to open it.
        /// </summary>
        public virtual bool Connected 
            { get { return Connection != null && Connection.State == ConnectionState.Open; } }
        public virtual DbConnection Connection { get; set; }

        protected virtual void Connect(string connectInfo)
        {
            // Assigned before Open so that, when Open throws, the catch below can still read the
            // failed object's connection string for its message.
            Connection = GetConnection(connectInfo);
            try
            {
                Dispatch.Message("Connecting to '{0}'", HidePassword(ConnectionInfo));
                Connection.Open();
            }
            catch (SOLTAZOException)
            {
                // Errors already raised as SOLTAZOException pass through unchanged; anything else
                // is wrapped once with the masked connection string.
                throw;
            }
            catch (Exception ex)
            {
                throw new SOLTAZOException("Could not open data connection to:\r\n" + HidePassword(Connection.ConnectionString), ex);
            }
        }

        void ReOpen()
        {
            // If the connection is already open, nothing happens. With no connection object,
            // Connect builds and opens a new one; an existing closed object is reopened in place.
            // Without stored connect info it throws.
            if (!Connected)
            {
                if (ConnectionInfo != null)
                {
                    if (Connection == null)
                    {
                        Connect(ConnectionInfo);
                    }
                    else
                    {
                        try {
                            Connection.Open();
                        }
                        catch (Exception ex){
                            throw new SOLTAZOException("Connection could not be re-established for '{0}'", ex, HidePassword(ConnectionInfo));
                        }
                    }
                }
                else throw new SOLTAZOException("Connection could not be re-established.");
            }
        }

        public virtual void Close()
        {
            // A null or already Closed connection is left alone. Only DbException is wrapped; the
            // object is kept, so ReOpen can open it again later.
            if (Connection != null && Connection.State != ConnectionState.Closed)
            {
                try
                {
                    Connection.Close();
                }
                catch (DbException ex)
                {
                    throw new SOLTAZOException("Data source connection could not be closed:" + HidePassword(ConnectionInfo), ex);
                }
            }
        }

        protected abstract DbConnection GetConnection(string connectInfo);
        public abstract DataTable GetTable(string name, string selectCmd, bool getRecords = true);

        public virtual DbDataReader ExecuteReader(string selectCmd, CommandBehavior behavior = CommandBehavior.SingleResult)
        {
            ReOpen();

            try
            {
                using var cmd = Connection.CreateCommand();
                // CommandTimeout is in seconds, so a query may run for about 16 minutes before
                // timing out.
                cmd.CommandTimeout = 1000;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = selectCmd;
                // The reader is returned open; the caller must dispose it.
                return cmd.ExecuteReader(behavior);
            }
            catch (Exception ex)
            {
                throw new SOLTAZOException("Could not read from database.\r\n Check SQL: " + selectCmd, ex);
            }
        }
        #endregion

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// disposedValue makes repeat calls do nothing. With disposing true, an open connection is
        /// closed before it is disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects).
                    if (Connection != null)
                    {
                        if (Connection.State == ConnectionState.Open)
                            Connection.Close();

                        Connection.Dispose();
                    }
                }

                // The reference is cleared on both paths, so Connected reports false afterwards.
                Connection = null;
            }

            disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region static methods
        /// <summary>
        /// Create data source connection
        /// </summary>
        internal static IConnection ConnectTo(string connectionInfo)
        {
            if (string.IsNullOrWhiteSpace(connectionInfo))
                throw new SOLTAZOException("Data source connection string was null");

            IConnection cnxn = null;
            try
            {
                // An '=' marks a full connection string such as "Driver=...;Dbq=...", which goes
                // straight to OdbcConnection.
                if (connectionInfo.Contains('='))
                {
                    cnxn = new OdbcDataConnection(connectionInfo);
                }
                else
                {
                    // Otherwise the text is taken as a file path; for example, "plots.ACCDB" gives
                    // ".accdb" and an AccessConnection.
                    var extn = Path.GetExtension(connectionInfo).ToLower();
                    if (extn == ".mdb" || extn == ".accdb" )
                    {
                        cnxn = new AccessConnection(connectionInfo);
                    }
                    else throw new SOLTAZOException("File extention '{0}' not recognized for connection source: '{1}'",  Path.GetExtension(connectionInfo).ToLower(), connectionInfo);
                   
                }
            }
            catch (SOLTAZOException)
            {
                // Exceptions already raised as SOLTAZOException, including open failures from the
                // constructors, are rethrown unchanged.
                throw;
            }
            catch (Exception ex)
            {
                throw new SOLTAZOException("Error occured while attempting to establish connection to '{0}'", ex, HidePassword(connectionInfo));
            }
            return cnxn;
        }

        /// <summary>
        /// Masks password values in a connection string before it is shown or logged
        /// </summary>
        static string HidePassword(string connectInfo)
        {
            // Null and text without '=', such as plain file paths, are returned as given.
            if (connectInfo == null || !connectInfo.Contains('=')) return connectInfo;
            try
            {
                var builder = new DbConnectionStringBuilder { ConnectionString = connectInfo };
                // Key lookup in DbConnectionStringBuilder ignores case, so PWD and Password are
                // masked too.
                foreach (var key in new[] { "pwd", "password" })
                    if (builder.ContainsKey(key)) builder[key] = "*****";
                return builder.ConnectionString;
            }
            catch (ArgumentException)
            {
                // Text that cannot be parsed as a connection string is replaced entirely rather
                // than echoed.
                return "[connection string]";
            }
        }

        #endregion
    }
}
