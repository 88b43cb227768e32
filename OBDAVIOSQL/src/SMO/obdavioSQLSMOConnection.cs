using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.Data.SqlClient;

namespace OBDAVIO.SQL.SMO
{
    public class obdavioSQLSMOConnection
    {
        /// <summary>
        /// Connects to the SQL Server using the ConnectionString and returns the Server object
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <returns></returns>
        public static Server ConnectToSQLServer(string ConnectionString)
        {
            // The Server works over this SqlConnection. Callers disconnect it through
            // server.ConnectionContext when they are done.
            SqlConnection sqlConn = new SqlConnection(ConnectionString);
            ServerConnection svrConn = new ServerConnection(sqlConn);
            return new Server(svrConn);
        }
    }
}
