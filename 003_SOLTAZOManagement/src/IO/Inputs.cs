using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace SOLTAZO.Management.IO
{
   /// <summary>
   /// Represents a management file input control class.
   /// </summary>
   public sealed class Inputs
   {
      /// <summary>
      /// Sets the default SOLTAZO stand/plot/survey summary table name to 'SOLTAZO_STANDLIST'.
      /// </summary>
      public const string DefaultTableName_StandList = "SOLTAZO_STANDLIST";
      /// <summary>
      /// Sets the default SOLTAZO tree list table name to 'SOLTAZO_TREELIST'.
      /// </summary>
      public const string DefaultTableName_TreeList = "SOLTAZO_TREELIST";

      #region properties

      /// <summary>
      /// The connection and the two cached tables below are loaded lazily. A null value means
      /// Validate reloads it on the next call.
      /// </summary>
      private string source;
      private string standList;
      private string treeList;
      internal SOLTAZO.Management.IO.Connect.IConnection Connection;
      internal DataTable StandTable;
      internal DataTable TreeTableSchema;
      private bool standSurveyId_IsString = false;
      private bool treeSurveyId_IsString = false;

      /// <summary>
      /// Defines the MS Access (*.mdb) database file path (or a fully-qualified connection string to an OLE data source).
      /// </summary>
      [SOLTAZO.CommonModels.Commandable("MS Access database file path, or a fully qualified connection string to OLE data source.")]
      [SOLTAZO.CommonModels.AbsolutePath]
      public string Source
      {
         get { return source; }
         set
         {
            // A new source disposes the open connection and drops both cached tables, so the next
            // Validate reconnects and rereads everything from the new source.
            source = value;
            Dispatch.Message("SOLTAZO data source set to: '{0}'", source);
            if (Connection != null)
            { Connection.Dispose(); }
            Connection = null;
            StandTable = null;
            TreeTableSchema = null;
         }
      }

      /// <summary>
      /// Built from StandTable by ValidateLoadStandRows. It is keyed by SurveyID text, compared
      /// case-insensitively.
      /// </summary>
      private Dictionary<string, DataRow> StandRows;

      /// <summary>
      /// Provides the table name where stand simulation parameters are stored and subsequently read from. Default is: 'SOLTAZO_STANDLIST'.
      /// </summary>
      [SOLTAZO.CommonModels.Commandable("Name of table with SOLTAZO stand or plot records. Default = SOLTAZO_STANDLIST")]
      public string StandList
      {
         get { return standList; }
         set
         {
            standList = value;
            // Clearing StandTable makes the next Validate reload the rows and rebuild StandRows
            // from the new table.
            StandTable = null;
         }
      }

      /// <summary>
      /// Provides the table name where tree information for stand simulation are stored and subsequently read from. Default is: 'SOLTAZO_TREELIST'.
      /// </summary>
      [SOLTAZO.CommonModels.Commandable("Name of table with SOLTAZO tree records. Default = SOLTAZO_TREELIST")]
      public string TreeList
      {
         get { return treeList; }
         set
         {
            // "none" in any case turns the tree list off. Validate then skips the tree schema
            // check, and GetTrees returns null.
            if (value != null && value.Equals("none", StringComparison.OrdinalIgnoreCase))
            { treeList = null; }
            else
            { treeList = value; }
            // Clearing the schema makes the next Validate read the tree table's SurveyID column
            // type again.
            TreeTableSchema = null;
         }
      }

      /// <summary>
      /// Defines the expected unit-system of the input data provided.  All stand values are expected to be given in metric or USA project/field units based on this value.
      /// </summary>
      [SOLTAZO.CommonModels.Commandable("Unit system used for stand and tree input data. Default = METRIC")]
      public UnitSystems Units { get; set; }

      #endregion properties

      internal Inputs()
      {
         // Defaults go through the setters, so the same reset and "none" rules apply from the
         // start.
         StandList = DefaultTableName_StandList;
         TreeList = DefaultTableName_TreeList;
      }

      #region methods

      /// <summary>
      /// Returns a collection of the SurveyIDs--unique page "keys"--defined by the stand list.
      /// </summary>
      public IEnumerable<string> GetSurveyIDs()
      {
         // Validate loads the stand rows on first use. An empty stand table yields an empty key
         // set, not an error.
         Validate();
         return StandRows.Keys;
      }

      /// <summary>
      /// Obtains the stand table records and the tree list table for a given SurveyID (page key) from the input database.
      /// </summary>
      /// <param name="surveyID">The SurveyID of the stand record</param>
      /// <param name="standRecord">The corresponding record in the stand list table</param>
      /// <param name="treeRecords">A datatable containing records from the 'TreeList' table corresponding to the stand.</param>
      public void GetRecords(string surveyID, out DataRow standRecord, out DataTable treeRecords)
      {
         Validate();
         // The lookup ignores case because StandRows uses an OrdinalIgnoreCase comparer.
         if (!StandRows.ContainsKey(surveyID))
         {
            throw new SOLTAZOException("No stand record exists for SurveyID '{0}' in table '{1}'; '{2}'.", surveyID, StandTable.TableName, Source);
         }

         standRecord = StandRows[surveyID];
         // treeRecords is null when the tree list has been turned off with "none".
         treeRecords = GetTrees(surveyID);
      }

      #endregion methods

      #region implementation

      /// <summary>
      /// Order matters: the connection must exist before either table is read. Each table is
      /// reloaded only when its cache has been cleared.
      /// </summary>
      internal void Validate()
      {
         ValidateConnection();
         if (StandTable == null)
         {
            ValidateLoadStandRows();
         }
         if (treeList != null & TreeTableSchema == null)
         {
            ValidateTreeSurveyID();
         }
      }

      private void ValidateConnection()
      {
         if (Connection == null)
         {
            // With no source, this throws before any connection attempt is made.
            if (string.IsNullOrWhiteSpace(source))
            { throw new SOLTAZOException("You must provide a valid data source (e.g., Access, Excel, Server, or SOLTAZO Data Cashe File) via the 'Input.Source' command."); }

            Connection = SOLTAZO.Management.IO.Connect.DataConnection.ConnectTo(source);
            // If ConnectTo returns null, it is reported with the same message as a missing source.
            if (Connection == null)
            { throw new SOLTAZOException("You must provide a valid data source (e.g., Access, Excel, Server, or SOLTAZO Data Cashe File) via the 'Input.Source' command."); }
         }
         // The stand list name is checked on every call, even when the connection is already
         // cached.
         if (string.IsNullOrWhiteSpace(StandList))
         { throw new SOLTAZOException("You must provide a valid stand list table name using the 'Input.StandList' command."); }
      }

      private void ValidateLoadStandRows()
      {
         // StandTable is cleared first, so that a failure while loading leaves the cache null.
         StandTable = null;
         DataTable standTable = Connection.GetTable(StandList, GetSqlSelectCommand(this.standList), true);

         // An empty stand table only raises a warning, and the run continues with no surveys.
         if (standTable.Rows.Count == 0)
         {
            Dispatch.Warning("SOLTAZO_StandList", WarningLevel.Medium, 33675,
                             "No records found in table '{0}'.", StandList);
         }
         if (!standTable.Columns.Contains("SurveyID"))
         {
            throw new SOLTAZOException("Input table '{0}' must contain column 'SurveyID'.", this.StandList);
         }

         // The column type decides whether later WHERE clauses quote the SurveyID or leave it
         // bare.
         standSurveyId_IsString = standTable.Columns["SurveyID"].DataType == typeof(string);
         StandTable = standTable;

         // create a dictionary of row page keys and survey IDs
         // we'll be accessing these values much more than we'll be caching them to a DataTable:
         StandRows = new Dictionary<string, DataRow>(this.StandTable.Rows.Count, StringComparer.OrdinalIgnoreCase);
         int surveyID_IndexOf = standTable.Columns["SurveyID"].Ordinal;

         foreach (DataRow row in this.StandTable.Rows)
         {
            // The key is the column value's text. A database null becomes an empty key.
            string surveyID = row[surveyID_IndexOf].ToString();
            // Because keys ignore case, "A1" and "a1" count as duplicates and throw.
            if (StandRows.ContainsKey(surveyID))
            {
               throw new SOLTAZOException("More than one surveyID '{0}' record found in Stand List table '{1}'. SurveyID must be unique.", surveyID, standList);
            }
            StandRows.Add(surveyID, row);
         }
      }

      private void ValidateTreeSurveyID()
      {
         TreeTableSchema = null;
         // With no tree list, TreeTableSchema stays null.
         if (treeList == null) return;

         // Only the table's columns are used here, to find the SurveyID type.
         DataTable tallySchemaForSurveyIDType = this.Connection.GetTable(this.treeList, GetSqlSelectCommand(this.treeList), false);

         if (!tallySchemaForSurveyIDType.Columns.Contains("SurveyID"))
         {
            throw new SOLTAZOException("Input table '{0}' must contain column 'SurveyID'.", this.TreeList);
         }

         this.treeSurveyId_IsString = tallySchemaForSurveyIDType.Columns["SurveyID"].DataType == typeof(string);
         TreeTableSchema = tallySchemaForSurveyIDType;
      }

      private DataTable GetStand(string id)
      {
         string sql = GetSqlSelectCommand(this.StandList);
         // A custom SELECT in StandList may already have a WHERE. In that case the SurveyID filter
         // is joined with AND instead.
         if (sql.IndexOf("WHERE", StringComparison.OrdinalIgnoreCase) == -1)
         {
            if (standSurveyId_IsString)
            {
               // String IDs are quoted with inner quotes doubled. For example, O'Neil becomes
               // 'O''Neil'.
               return this.Connection.GetTable(this.StandList, sql + " WHERE SurveyID = '" + EscapeSqlString(id) + "'", true);
            }
            else
            {
               return this.Connection.GetTable(this.StandList, sql + " WHERE SurveyID = " + id, true);
            }
         }
         else
         {
            if (standSurveyId_IsString)
            {
               return this.Connection.GetTable(this.StandList, sql + " AND SurveyID = '" + EscapeSqlString(id) + "'", true);
            }
            else
            {
               return this.Connection.GetTable(this.StandList, sql + " AND SurveyID = " + id, true);
            }
         }
      }

      private DataTable GetTrees(string id)
      {
         Dispatch.Message("Loading tree records for SurveyID '{0}' from '{1}'.", id, Source);
         if (this.treeList == null) return null;

         string sql = GetSqlSelectCommand(TreeList);
         // The same WHERE/AND choice applies to custom tree list queries.
         sql += sql.IndexOf("WHERE", StringComparison.OrdinalIgnoreCase) == -1 ? " WHERE" : " AND";
         if (treeSurveyId_IsString)
         {
            return Connection.GetTable(TreeList, sql + " SurveyID = '" + EscapeSqlString(id) + "'", true);
         }
         return Connection.GetTable(TreeList, sql + " SurveyID = " + id, true);
      }

      private static string EscapeSqlString(string value)
      {
         // Doubles single quotes for use inside a quoted SQL literal. For example, A'1 becomes
         // A''1. Null stays null.
         return value == null ? null : value.Replace("'", "''");
      }

      private static string GetSqlSelectCommand(string tableOrSQL)
      {
         // A value starting with "SELECT " is used as the query itself. Anything else is treated
         // as a table name, so SOLTAZO_TREELIST becomes SELECT * FROM [SOLTAZO_TREELIST].
         return tableOrSQL.StartsWith("SELECT ", StringComparison.OrdinalIgnoreCase) ? tableOrSQL : "SELECT * FROM [" + tableOrSQL + "]";
      }

      /// <summary>
      /// Only the connection is dropped. The cached tables stay, so the next Validate reconnects
      /// but does not reload them.
      /// </summary>
      internal void DisposeConnection()
      {
         if (this.Connection != null)
         { this.Connection.Dispose(); }
         this.Connection = null;
      }

      /// <summary>
      /// Empty input or "None" gives null. Rooted paths and strings containing '=' (connection
      /// strings) are returned unchanged. Other paths are joined to the working directory, which
      /// must then be set. For example, data.mdb with C:\run gives C:\run\data.mdb.
      /// </summary>
      internal static string ExpandRelativePath(string absoluteOrRelativeFilePath, string workingDirectory)
      {
         if (string.IsNullOrWhiteSpace(absoluteOrRelativeFilePath) || absoluteOrRelativeFilePath.Equals("None", StringComparison.OrdinalIgnoreCase))
            return null;
         if (Path.IsPathRooted(absoluteOrRelativeFilePath) || absoluteOrRelativeFilePath.Contains('='))
            return absoluteOrRelativeFilePath;
         if (string.IsNullOrWhiteSpace(workingDirectory))
            throw new SOLTAZOException("Working directory not set.");
         return Path.Combine(workingDirectory, absoluteOrRelativeFilePath);
      }

      #endregion implementation
   }
}
