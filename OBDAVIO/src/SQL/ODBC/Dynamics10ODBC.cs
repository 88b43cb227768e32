/*
 * Builds an ODBC connection to a Dynamics GP company database by logging in through the Dexterity
 * GPConnection API with the current GP session's data source, user and SQL password. The database
 * comes from the caller or, when null, from the current intercompany ID. A login that fails with
 * an expired password, a failed login or a caught exception raises an ApplicationException once
 * GPConnection is shut down. Otherwise the connection is closed if open and returned.
 */
#region ImportsAndNamespaces

using System;
using System.Data.Odbc;
using Microsoft.Dexterity.Applications.Dynamics;
using Microsoft.Dexterity;

#endregion

namespace OBDAVIO.SQL.ODBC {
    public class Dynamics10ODBC {
        #region Public Functions
        public static OdbcConnection GetDynamics10Connection() {
            return GetDynamics10Connection(null);
        }

        public static OdbcConnection GetDynamics10Connection(string DatabaseInterID) {
            // Startup has to come before a GPConnection is created and initialized; every path out
            // of this method reaches a Shutdown call.
            Microsoft.Dexterity.GPConnection.Startup();
                
            GPConnection _gpConnect = new GPConnection();
            _gpConnect.Init("<registration-name>", "<registration-key>");

            OdbcConnection _conn = new OdbcConnection();

            // Only null selects the current intercompany ID; an empty string is used as given.
            if (DatabaseInterID != null) {
                _conn.ConnectionString = string.Format("DATABASE={0}", DatabaseInterID);
            } else {
                _conn.ConnectionString = string.Format("DATABASE={0}", Globals.IntercompanyId.Value);
            }

            _gpConnect.Connect(_conn, Globals.SqlDataSourceName.Value, Globals.UserId.Value, Globals.SqlPassword.Value);

            if (_gpConnect.ReturnCode != (int)GPConnection.ReturnCodeFlags.SuccessfulLogin) {
                try {
                    if (_gpConnect.ReturnCode == (int)GPConnection.ReturnCodeFlags.PasswordExpired) {
                        throw new ApplicationException("The Dynamics GP Login failed - Sql Password has expired");
                    } else if(_gpConnect.ReturnCode == (int)GPConnection.ReturnCodeFlags.FailedLogin) {
                        throw new ApplicationException("The Dynamics GP Login failed");
                    } else if(_gpConnect.ReturnCode == (int)GPConnection.ReturnCodeFlags.ExceptionCaught) {
                        throw new ApplicationException("The Dynamics GP Login failed - an exception was caught by the system");
                    }
                } finally {
                    // Runs whether or not an exception was thrown, so GPConnection is shut down
                    // before the error reaches the caller.
                    Shutdown();
                }
            }

            if (_conn.State == System.Data.ConnectionState.Open)
                _conn.Close();

            Shutdown();
            return _conn;
        }

        #endregion

        #region Private Functions
        private static void Shutdown() {
            GPConnection.Shutdown();
        }
        #endregion
    }
}
