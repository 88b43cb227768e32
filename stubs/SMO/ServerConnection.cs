// Small working replacement for SMO's ServerConnection (Microsoft.SqlServer.Management.Common): SMO doesn't restore
// here for net48, and takes Microsoft.Data.SqlClient connections where this code passes System.Data.SqlClient ones.
// Holds the members that this project calls only; its work is done in T-SQL over System.Data.SqlClient.
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        private SqlConnection _connection;

        /// <summary>
        /// Keeps the connection; it is opened when first used
        /// </summary>
        public ServerConnection(SqlConnection SqlConnection)
        {
            _connection = SqlConnection;
        }

        /// <summary>
        /// The open connection to the server
        /// </summary>
        internal SqlConnection Connection
        {
            get
            {
                if (_connection.State != ConnectionState.Open)
                    _connection.Open();
                return _connection;
            }
        }

        public void Disconnect()
        {
            _connection.Close();
        }
    }
}
