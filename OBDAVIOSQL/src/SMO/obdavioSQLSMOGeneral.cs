/*
 * Looks up a column through SMO and returns its description, or null when the database, table or
 * column is not on the server. The server connection opened here is used only for the existence
 * test. The returned object is filled by the obdavioSQLSMOColumnInfo constructor, which opens a
 * connection of its own.
 */
using System;
using System.Linq;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;

namespace OBDAVIO.SQL.SMO
{
    public class obdavioSQLSMOGeneral
    {
        /// <summary>
        /// Returns a obdavioColumnInfo object if the column exists within the table
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <param name="Database"></param>
        /// <param name="TableName"></param>
        /// <param name="Column"></param>
        /// <returns></returns>
        public static obdavioSQLSMOColumnInfo DoesColumnExistInTable(string ConnectionString,string Database, string TableName, string Column)
        {
            Server server = obdavioSQLSMOConnection.ConnectToSQLServer(ConnectionString);
            try
            {
                // Each lookup is tested in order, database, then table, then column, so a missing
                // database or table ends the check with false instead of being dereferenced.
                if (server.Databases[Database] != null && server.Databases[Database].Tables[TableName] != null && server.Databases[Database].Tables[TableName].Columns.Contains(Column))
                {
                    return new obdavioSQLSMOColumnInfo(ConnectionString, Database, TableName, Column);
                }

                return null;
            }
            finally
            {
                // Runs on every path, including the early return of the new column info, so this
                // method's server connection is always disconnected.
                if (server != null)
                    server.ConnectionContext.Disconnect();
            }
        }
    }
}
