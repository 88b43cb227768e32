/*
 * Holds process-wide static settings for the database work: company, DSN, user ID, password, an
 * EDI connection string, the last error text, and one shared SqlConnection with its connection
 * string. GenerateSqlConnection replaces the shared connection on each run. Callers such as
 * DataAccess use and dispose that connection afterwards, so it has to run before each use. The
 * class also formats exceptions into error text, releases COM objects, and checks an install table
 * for a module flag. Every member is static, so all callers in the process read and overwrite the
 * same values.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;

using OBDAVIO.SQL;

using Microsoft.Dynamics.GP.eConnect;
using Microsoft.Dynamics.GP.eConnect.Serialization;

using System.Xml.Serialization;

namespace OBDAVIO.Alnonix.V14.Extensions
{
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    internal static class Globals
    {
        #region Variables, parameters

        /// <summary>
        /// Backing store for Company; the other underscored members back the public properties
        /// below in the same way.
        /// </summary>
        static string _company { get; set; }
        static string _DSN { get; set; }
        static string _userID { get; set; }
        static string _password { get; set; }
        static string _ediConnectionString = null;

        static SqlConnection _SqlConnection;
        static string _SqlConnectionString;

        /// <summary>
        /// Starts as an empty string, so readers get text rather than null before any failure is
        /// recorded.
        /// </summary>
        static string _error = "";

        #endregion

        #region MGP 10 Strings

        public static string Company
        {
            set { _company = value; }
            get { return _company; }
        }

        public static string DSN
        {
            set { _DSN = value; }
            get { return _DSN; }
        }

        public static string UserID
        {
            set { _userID = value; }
            get { return _userID; }
        }

        public static string Password
        {
            set { _password = value; }
            get { return _password; }
        }

        public static string EDIConnectionString
        {
            set { _ediConnectionString = value; }
            get { return _ediConnectionString; }
        }

        public static SqlConnection SqlConnection
        {
            set { _SqlConnection = value; }
            get { return _SqlConnection; }
        }

        public static string SqlConnectionString
        {
            set { _SqlConnectionString = value; }
            get { return _SqlConnectionString; }
        }

        public static string Error
        {
            set { _error = value;  }
            get { return _error; }
        }

        /// <summary>
        /// Replaces the shared connection object on every call, which is why each DataAccess method
        /// calls this before building its command.
        /// </summary>
        public static void GenerateSqlConnection(string pCompany, string pDSN, string pUserID, string pPassword)
        {
            SqlConnection = obdavioSQLMGPConnection.GetDynamics10SqlConn(pDSN, pUserID, pPassword, pCompany);
            // Appends the password as an extra Password= entry to whatever ConnectionString
            // returns, so the stored string carries the credentials.
            SqlConnectionString = SqlConnection.ConnectionString + "Password=" + pPassword + ";";
        }

        /// <summary>
        /// Builds one line of error text from the full exception text, adding the inner exception's
        /// message when there is one; a null argument throws.
        /// </summary>
        public static string GetError(Exception pExc)
        {
            if (pExc.InnerException == null) return string.Format("Error: {0}", pExc.ToString());
            else return string.Format("Error: {0} Other Error: {1}", pExc.ToString(), pExc.InnerException.Message);
        }

        /// <summary>
        /// Decrements the COM reference count of an interop object. Exceptions from the release are
        /// swallowed, so a chain of release calls in a finally block carries on, and a full garbage
        /// collection runs every time, even for null.
        /// </summary>
        public static void ReleaseObject(object pObj)
        {
            try
            {
                if (pObj != null)
                {
                    Marshal.ReleaseComObject(pObj);
                    pObj = null;
                }
            }
            catch (Exception exMain)
            {
                pObj = null;
            }
            finally
            {
                GC.Collect();
            }
        }


        /// <summary>
        /// Returns true when the company database's install table has a row for the given module
        /// number with Installed = 1. The shared connection must already be created and closed,
        /// because Open throws on an open connection. The finally block closes it again even when
        /// the query fails.
        /// </summary>
        public static bool IsAlnonixModuleInstalled(Int32 pModule)
        {
            Boolean lReturn = false;

             // The module number is an Int32, so the formatted text is always a plain integer
             // literal.
             SqlCommand lSQLCommand = new SqlCommand(String.Format("SELECT 1 FROM obdavioCOMTB_Install_Modules WHERE Module = {0} AND Installed = 1", pModule));
                using (lSQLCommand)
                {
                    lSQLCommand.CommandType = System.Data.CommandType.Text;
                    lSQLCommand.Connection = SqlConnection;
                    SqlDataReader lSQLDataReader = null; 
                    lSQLCommand.Connection.Open();
                    try
                    {
                        // Switches to the company database after opening, since the query names
                        // the table without a database.
                        lSQLCommand.Connection.ChangeDatabase(Company);
                        lSQLDataReader = lSQLCommand.ExecuteReader();
                        using (lSQLDataReader)
                        {
                                if (lSQLDataReader.Read()) lReturn = true;
                               
                        }
                    }
                    finally
                    {
                        lSQLCommand.Connection.Close();
                    }
                }
                return lReturn; 
        }

        #endregion
    }
}
