/*
 * Runs caller-supplied SQL text against the company database named in Globals and returns the
 * first row, the whole result table, or whether any row came back. Each method first rebuilds the
 * shared connection through Globals.GenerateSqlConnection. It then wraps Globals.SqlConnection in
 * a using block, so the shared connection is disposed at the end of every call and has to be
 * rebuilt before the next one. The command text is prefixed with a USE statement that names
 * Globals.Company, quoted by QuoteDatabaseName, so the caller's SQL runs in that database.
 */
namespace OBDAVIO.Alnonix.V14.Extensions
{
    #region "using calls

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;


    #endregion

    public static class DataAccess
    {
        #region "Datatable Access"

        /// <summary>
        /// Returns the first row of the result, or null when the query returns no rows; any further
        /// rows are read into the table but dropped.
        /// </summary>
        public static DataRow GetDataRow(string pSQLCommand, List<SqlParameter> pSQLParameters)
        {
            // The bare rethrow passes connection failures to the caller unchanged, before any
            // command is built.
            try
            {
                Globals.GenerateSqlConnection(Globals.Company, Globals.DSN, Globals.UserID, Globals.Password);
            }
            catch
            { throw; }


            using (SqlConnection lSQLConnection = Globals.SqlConnection)
            {
                using (SqlCommand lSQLCommand = new SqlCommand())
                {
                    lSQLCommand.CommandType = CommandType.Text;
                    lSQLCommand.Connection = lSQLConnection;
                    // For a company database "DB1" the text becomes "use [DB1] " followed by the
                    // caller's SQL, so both run as one batch on the same connection.
                    lSQLCommand.CommandText = string.Format("use {0} {1}", QuoteDatabaseName(Globals.Company), pSQLCommand);

                    // An SqlParameter can belong to only one command's collection, so callers need
                    // fresh parameter objects for each call; a null list throws here.
                    foreach (SqlParameter pParam in pSQLParameters)
                    {
                        lSQLCommand.Parameters.Add(pParam);
                    }

                    using (SqlDataAdapter lSQLDataAdapter = new SqlDataAdapter(lSQLCommand))
                    {
                        using (DataTable lTable = new DataTable())
                        {
                            // Fill opens the closed connection itself and closes it afterwards, so
                            // no explicit Open is needed here.
                            lSQLDataAdapter.Fill(lTable);
                            if (lTable == null || lTable.Rows.Count == 0)
                                return null;

                            return lTable.Rows[0];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as GetDataRow, but hands back the whole table; callers get null rather than
        /// an empty table when no rows match, so they must check for null.
        /// </summary>
        public static DataTable GetDataTable(string pSQLCommand, List<SqlParameter> pSQLParameters)
        {
            try
            {
                Globals.GenerateSqlConnection(Globals.Company, Globals.DSN, Globals.UserID, Globals.Password);
            }
            catch
            { throw; }


            using (SqlConnection lSQLConnection = Globals.SqlConnection)
            {
                using (SqlCommand lSQLCommand = new SqlCommand())
                {
                    lSQLCommand.CommandType = CommandType.Text;
                    lSQLCommand.Connection = lSQLConnection;
                    lSQLCommand.CommandText = string.Format("use {0} {1}", QuoteDatabaseName(Globals.Company), pSQLCommand);

                    foreach (SqlParameter pParam in pSQLParameters)
                    {
                        lSQLCommand.Parameters.Add(pParam);
                    }

                    using (SqlDataAdapter lSQLDataAdapter = new SqlDataAdapter(lSQLCommand))
                    {
                        using (DataTable lTable = new DataTable())
                        {
                            lSQLDataAdapter.Fill(lTable);
                            if (lTable == null || lTable.Rows.Count == 0)
                                return null;
                            return lTable;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the statement's first result set has at least one row; a
        /// statement that returns no rows, such as a plain update, still runs but yields false.
        /// </summary>
        public static bool RunSQLCommand(string pSQLCommand, List<SqlParameter> pSQLParameters)
        {
            bool lReturn = false;
            try
            {
                Globals.GenerateSqlConnection(Globals.Company, Globals.DSN, Globals.UserID, Globals.Password);
            }
            catch
            { throw; }

            using (SqlConnection lSQLConnection = Globals.SqlConnection)
            {
                using (SqlCommand lSQLCommand = new SqlCommand())
                {
                    lSQLCommand.CommandType = CommandType.Text;
                    lSQLCommand.Connection = lSQLConnection;
                    lSQLCommand.CommandText = string.Format("use {0} {1}", QuoteDatabaseName(Globals.Company), pSQLCommand);
                    foreach (SqlParameter pParam in pSQLParameters)
                    {
                        lSQLCommand.Parameters.Add(pParam);
                    }

                  // ExecuteReader needs an open connection, unlike the adapter used in the other
                  // two methods.
                  lSQLCommand.Connection.Open();

                    using (SqlDataReader lSQLDataReader = lSQLCommand.ExecuteReader())
                    {
                        if (lSQLDataReader.Read()) lReturn = true;
                    }
                    lSQLCommand.Connection.Close();
                }
                return lReturn;
            }
        }

        /// <summary>
        /// Wraps the name in square brackets and doubles each closing bracket, so "A]B" becomes
        /// "[A]]B]"; a null name is treated as empty.
        /// </summary>
        private static string QuoteDatabaseName(string pDatabaseName)
        {
            return "[" + (pDatabaseName ?? "").Replace("]", "]]") + "]";
        }

        #endregion
    }
}
