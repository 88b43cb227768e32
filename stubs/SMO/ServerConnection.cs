// Small working replacement for SMO's ServerConnection (Microsoft.SqlServer.Management.Common): SMO doesn't restore
// here for net48, and takes Microsoft.Data.SqlClient connections where this code passes System.Data.SqlClient ones.
// Holds the members that this project calls only; its work is done in T-SQL over System.Data.SqlClient.
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        private string _connectionString;
        private SqlConnection _connection = null;

        /// <summary>
        /// Keeps the connection's connection string; the connection is opened when first used
        /// </summary>
        public ServerConnection(SqlConnection SqlConnection)
        {
            _connectionString = SqlConnection.ConnectionString;
        }

        /// <summary>
        /// The open connection to the server
        /// </summary>
        internal SqlConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    _connection = new SqlConnection(_connectionString);
                    _connection.Open();
                }
                return _connection;
            }
        }

        public void Disconnect()
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }
    }
}
