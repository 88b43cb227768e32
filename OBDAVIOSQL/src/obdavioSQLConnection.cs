using System;
using System.Linq;
using System.Text;
using System.Data.SqlClient;

namespace OBDAVIO.SQL
{
    /// <summary>
    /// Class that contains methods for working with SQL Connections
    /// </summary>
    public class obdavioSQLConnection
    {
        /// <summary>
        /// Tests whether the connectio can be successfully made
        /// </summary>
        /// <param name="ConnectionString">Connection String</param>
        /// <returns></returns>
        public static string TestConnection(string ConnectionString)
        {
           // Returns an empty string when the connection opens, and the exception's message when
           // opening fails.
           using (SqlConnection conn = new SqlConnection(ConnectionString))
           {
               try
               {
                   conn.Open();
                   conn.Close();
               }
               catch (Exception error)
               {
                   return error.Message;
               }
               return "";
           }
        }

        /// <summary>
        /// Creates a connection string using the specified parameters
        /// </summary>
        /// <param name="Server">Server name</param>
        /// <param name="User">User Name</param>
        /// <param name="Password">Password (left out when blank)</param>
        /// <param name="InitialCatalog">Database or Initialcatalog (left out when blank)</param>
        /// <returns></returns>
        public static string CreateConnectionString(string Server, string User, string Password, string InitialCatalog)
        {
            StringBuilder sb = new StringBuilder();

            // Example: ("SQL01", "sa", "", "Sales") gives "Data Source=SQL01; User=sa; Initial
            // Catalog=Sales".
            sb.Append(String.Format("Data Source={0}; User={1}", Server, User));
            // A null, empty or whitespace-only Password or InitialCatalog is left out. A non-blank
            // one goes in as given, untrimmed.
            if (Password != null && Password.Trim().Length > 0)
                sb.Append(String.Format("; Password={0}", Password));
            if (InitialCatalog != null && InitialCatalog.Trim().Length > 0)
                sb.Append(String.Format("; Initial Catalog={0}", InitialCatalog));

            return sb.ToString();
        }


    }
   
}
