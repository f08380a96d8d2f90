/*
 * Builds Access database connections from a file path, using either ODBC or OLE DB. Each class
 * overrides GetConnection so that the string it receives is read as a file path rather than a
 * connection string. It picks a driver or provider from the file extension and returns an unopened
 * connection. An extension other than .mdb or .accdb raises SOLTAZOException.
 */
namespace SOLTAZO.Management.IO.Connect
{
    using System;
    using System.Data.Common;
    using System.Data.Odbc;
    using System.Data.OleDb;
    using System.IO;

    internal sealed class AccessOdbcConnection : OdbcDataConnection
    {
        public AccessOdbcConnection(string fullFilePath) : base(fullFilePath)
        {
        }

        protected override DbConnection GetConnection(string fullFilePath)
        {
            var connStrBuilder = new OdbcConnectionStringBuilder();
            // Lower-casing makes the match case-insensitive, so 'Stand.MDB' is handled like
            // '.mdb'.
            string extension = Path.GetExtension(fullFilePath).ToLower();
            switch (extension)
            {
                case ".mdb":
                case ".accdb":
                    // AccessDatabaseEngine.exe to install 32-bit or 64-bit version.
                    connStrBuilder.Driver = "Microsoft Access Driver (*.mdb, *.accdb)";
                    break;

                default:
                    throw new SOLTAZOException("Extension '{0}' not recognized. Failed to establish connection.",
                        Path.GetExtension(fullFilePath));
            }
            // Dbq is the ODBC keyword that names the database file for the Access driver.
            connStrBuilder.Add("Dbq", fullFilePath);
            return new OdbcConnection(connStrBuilder.ConnectionString);
        }
    }

    internal sealed class AccessOleConnection : OleDataConnection
    {
        public AccessOleConnection(string fullFilePath) : base(fullFilePath)
        {
        }

        protected override DbConnection GetConnection(string fullFilePath)
        {
            var builder = new OleDbConnectionStringBuilder();
            switch (Path.GetExtension(fullFilePath).ToLower())
            {
                case ".mdb":
                    // The Jet 4.0 provider exists only for 32-bit processes, so a 64-bit process
                    // must read .mdb files through ACE instead.
                    if (Environment.Is64BitProcess)
                    {
                        // AccessDatabaseEngine.exe to install 32-bit or 64-bit version.
                        builder.Provider = "Microsoft.ACE.OLEDB.12.0";
                    }
                    else
                    {
                        builder.Provider = "Microsoft.Jet.OLEDB.4.0";
                    }
                    break;

                // Jet cannot read the .accdb format, so ACE is used whatever the process bitness.
                case ".accdb":
                    builder.Provider = "Microsoft.ACE.OLEDB.12.0";
                    break;

                default:
                    throw new SOLTAZOException("Extension '{0}' not recognized. Failed to establish connection.",
                        Path.GetExtension(fullFilePath));
            }
            builder.DataSource = fullFilePath;
            return new OleDbConnection(builder.ConnectionString);
        }
    }
}
