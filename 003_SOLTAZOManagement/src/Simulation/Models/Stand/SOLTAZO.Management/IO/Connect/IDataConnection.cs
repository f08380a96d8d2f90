/*
 * Declares the provider-neutral operations callers use: connection info and state, closing,
 * running SQL, loading tables, reading rows and creating the SurveyID index, with disposal
 * inherited from IDisposable.
 */
namespace SOLTAZO.Management.IO.Connect
{
    using System;
    using System.Data;
    using System.Data.Common;

    internal interface IDataConnection : IDisposable
    {
        string ConnectionInfo
        {
            get;
        }
        
        void Close();

        bool Connected
        {
            get;
        }

        void TreeList_CreateColumnIndex_SurvyID(string tableName);
        
        int RunSqlCommand(string sqlCommand);

        DataTable GetTable(string name, string sqlSelectCommand, bool getRecords = true);

        DbDataReader ExecuteReader(string nameOrSqlSELECTcommand);
    }
}
