/*
 * Returns a SqlConnection whose login is set up by GPConnection.Connect from the given DSN, user
 * ID and password, optionally pointed at a company database. The connection is closed and
 * GPConnection shut down before the return code is checked, so a failed login throws
 * ApplicationException after cleanup is already done. The shorter overload passes no company.
 */
#region ImportsAndNamespaces

using System.Data.SqlClient;
using Microsoft.Dexterity.Applications.Dynamics;
using System;
using Microsoft.Dexterity;

#endregion

namespace OBDAVIO.SQL {
    public class obdavioSQLMGPConnection { 
        #region Public Functions
        public static SqlConnection GetDynamics10SqlConn(string DSN, string UserID, string Password, string Company) {
            try {
                Microsoft.Dexterity.GPConnection.Startup();
                
                Microsoft.Dexterity.GPConnection _gpConnect = new Microsoft.Dexterity.GPConnection();
                _gpConnect.Init("<registration-name>", "<registration-key>");

                SqlConnection sqlconn = new SqlConnection();

                // Company is trimmed only for this test, so a whitespace-only name leaves the
                // connection string empty, while the untrimmed value goes into the catalog.
                if (Company != null && Company.Trim().Length > 0)
                    sqlconn.ConnectionString = string.Format("INITIAL CATALOG={0}", Company);

                _gpConnect.Connect(sqlconn, DSN, UserID, Password);
                sqlconn.Close();

                Microsoft.Dexterity.GPConnection.Shutdown();

                if (_gpConnect.ReturnCode != (int)Microsoft.Dexterity.GPConnection.ReturnCodeFlags.SuccessfulLogin)
                    throw new ApplicationException("The Dynamics GP Login failed");

                return sqlconn;
            } catch(Exception oEx) {
                throw;
            }
        }

        public static SqlConnection GetDynamics10SqlConn(string DSN, string UserID, string Password) {
            return GetDynamics10SqlConn(DSN, UserID, Password, null);
        }
        #endregion
    }
}
