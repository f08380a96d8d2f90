/*
 * Describes a disposable data connection that reports its state and can close, load a DataTable,
 * or execute a reader.
 */
namespace SOLTAZO.Management.IO.Connect
{
    using System.Data;
    using System.Data.Common;
    using System;

    internal interface IConnection : IDisposable
    {
        string ConnectionInfo { get; }
        void Close();
        bool Connected { get; }
        DataTable GetTable(string name, string selectCmd, bool getRecords = true);
        DbDataReader ExecuteReader(string nameOrSqlSELECTcommand, CommandBehavior behavior = CommandBehavior.SingleResult);
    }
}
