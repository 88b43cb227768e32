/*
 * Runs stored procedures, checks whether a procedure exists, and splits a T-SQL script into
 * batches. Each family of overloads leads to one core method that takes a SqlCommand and an
 * optional database name. The wrappers attach either a new connection built from a connection
 * string, disposed by a using block, or a SqlConnection the caller supplies. The core methods open
 * the connection only when it is not open and close only a connection they opened themselves. Any
 * database switch is undone in the finally block before the connection is closed. Every execute
 * method sets CommandType.StoredProcedure, so CommandText must hold a procedure name.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace OBDAVIO.SQL
{
    /// <summary>
    /// Class that contains common methods for querying/using procedures within SQL Server
    /// </summary>
    public class obdavioSQLProcedure
    {
        #region Exists
            
        /// <summary>
        /// Passes a null DatabaseID, so the check runs in whatever database the new connection
        /// starts in.
        /// </summary>
        public static bool Exists(string ProcedureName, string ConnectionString)
        {
            return Exists(ProcedureName, ConnectionString, null);
        }

        /// <summary>
        /// The connection is created here and disposed when the check returns.
        /// </summary>
        public static bool Exists(string ProcedureName, string ConnectionString, string DatabaseID)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                return Exists(ProcedureName, conn, DatabaseID);
            }
        }

        /// <summary>
        /// Checks the connection's current database. A closed connection is opened here and closed
        /// again in the finally block, while one that is already open stays open for the caller.
        /// </summary>
        public static bool Exists(string ProcedureName, SqlConnection Conn)
        {
            bool OpenedConn = false;
            if (Conn.State == ConnectionState.Closed)
            {
                Conn.Open();
                OpenedConn = true;
            }

            try
            {
                // sysobjects lists only the objects of the current database, which is why the
                // DatabaseID overload switches databases first. Type 'P' limits the count to
                // stored procedures.
                using (SqlCommand sqlcmd = new SqlCommand("select count(*) from sysobjects where name = @ProcedureName and type='P'"))
                {
                    sqlcmd.CommandType = CommandType.Text;
                    sqlcmd.Connection = Conn;
                    // The cast and the null-coalescing operator let a null name go out as
                    // DBNull.Value, so the parameter is still sent.
                    sqlcmd.Parameters.AddWithValue("@ProcedureName", (object)ProcedureName ?? DBNull.Value);
                    // count(*) yields an int, so the unboxing cast holds. Any count above zero
                    // means true, including several procedures of the same name in different
                    // schemas.
                    if ((int)sqlcmd.ExecuteScalar() == 0)
                        return false;
                    else
                        return true;
                }
            }
            finally
            {
                if (OpenedConn == true)
                    Conn.Close();
            }
        }

        /// <summary>
        /// A null DatabaseID falls through to the current-database check. Any other value switches
        /// the connection to that database for the check.
        /// </summary>
        public static bool Exists(string ProcedureName, SqlConnection Conn, string DatabaseID)
        {
            bool CloseConnection=false;
            // The starting database is recorded before any switch, so it can be restored on a
            // connection the caller keeps open.
            string ConnDatabaseID = Conn.Database;

            if (DatabaseID == null)
            {
                return Exists(ProcedureName, Conn);
            }
            else
            {
                try
                {
                    if (Conn.State == ConnectionState.Closed)
                    {
                        Conn.Open();
                        CloseConnection = true;
                    }
                    // Because the connection is opened before this call, the inner Exists finds it
                    // open and leaves it open. Closing is therefore decided only in this method.
                    Conn.ChangeDatabase(DatabaseID);

                    return Exists(ProcedureName, Conn);
                }
                finally
                {
                    // A connection opened here is simply closed. A caller's open connection is
                    // switched back to its recorded database, unless that name was blank.
                    if (CloseConnection == true)
                        Conn.Close();
                    else
                    {
                        if (ConnDatabaseID != null && ConnDatabaseID.Trim().Length > 0)
                            Conn.ChangeDatabase(ConnDatabaseID);
                    }
                        
                }
            }
        }
        #endregion

        #region ExecuteNonQuery

        /// <summary>
        /// A null Database means the procedure runs in the connection's current database.
        /// </summary>
        public static int ExecuteNonQuery(string Connectionstring, SqlCommand Command)
        {
            return ExecuteNonQuery(Connectionstring, Command, null);
        }

        /// <summary>
        /// The new connection is assigned to the command and disposed by the using block once the
        /// core call returns.
        /// </summary>
        public static int ExecuteNonQuery(string ConnectionString, SqlCommand Command, string Database)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                Command.Connection = conn;
                return ExecuteNonQuery(Command, Database);
            }
        }

        /// <summary>
        /// Replaces any connection already set on the command with the caller's connection.
        /// </summary>
        public static int ExecuteNonQuery(SqlConnection Connection, SqlCommand Command)
        {
            Command.Connection = Connection;
            return ExecuteNonQuery(Command, null);
        }

        public static int ExecuteNonQuery(SqlConnection Connection, SqlCommand Command, string Database)
        {
            Command.Connection = Connection;
            return ExecuteNonQuery(Command, Database);
        }

        public static int ExecuteNonQuery(SqlCommand Command)
        {
            return ExecuteNonQuery(Command, null);
        }

        /// <summary>
        /// Core of the ExecuteNonQuery overloads. It returns the driver's affected-row count, which
        /// is -1 when the procedure reports no row counts.
        /// </summary>
        public static int ExecuteNonQuery(SqlCommand Command, string Database)
        {
            bool CloseConnection = false;
            // An empty ConnDatabaseID means no database switch took place, so the finally block
            // has nothing to restore.
            string ConnDatabaseID = "";
            try
            {
                Command.CommandType = CommandType.StoredProcedure;
                
                // Any state other than Open leads to an Open call here, and CloseConnection
                // records that this method owns the close.
                if (Command.Connection.State != ConnectionState.Open)
                {
                    Command.Connection.Open();
                    CloseConnection = true;
                }
                
                // Null and empty both mean no switch. For example, Database "Sales" on a
                // connection sitting in "master" records "master", switches to "Sales", and
                // switches back afterwards.
                if (Database != null && Database != "")
                {
                    ConnDatabaseID = Command.Connection.Database;
                    Command.Connection.ChangeDatabase(Database);
                }

                return Command.ExecuteNonQuery();
            }
            finally
            {
                // The database is restored before the close, so a caller-owned open connection
                // comes back in the database it started in.
                if (Command.Connection != null)
                {
                    if (ConnDatabaseID != null && ConnDatabaseID != "")
                        Command.Connection.ChangeDatabase(ConnDatabaseID);
                    if (CloseConnection == true)
                        Command.Connection.Close();
                }
            }
        }
        #endregion

        #region ExecuteNonQueryReturnDataTable
        /// <summary>
        /// Despite the name, the procedure's rows are returned; all overloads lead to the
        /// (SqlCommand, string) version.
        /// </summary>
        public static DataTable ExecuteNonQueryReturnDataTable(string Connectionstring, SqlCommand Command)
        {
            return ExecuteNonQueryReturnDataTable(Connectionstring, Command, null);
        }

        public static DataTable ExecuteNonQueryReturnDataTable(string ConnectionString, SqlCommand Command, string Database)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                Command.Connection = conn;
                return ExecuteNonQueryReturnDataTable(Command, Database);
            }
        }

        public static DataTable ExecuteNonQueryReturnDataTable(SqlConnection Connection, SqlCommand Command)
        {
            Command.Connection = Connection;
            return ExecuteNonQueryReturnDataTable(Command, null);
        }

        public static DataTable ExecuteNonQueryReturnDataTable(SqlConnection Connection, SqlCommand Command, string Database)
        {
            Command.Connection = Connection;
            return ExecuteNonQueryReturnDataTable(Command, Database);
        }

        public static DataTable ExecuteNonQueryReturnDataTable(SqlCommand Command)
        {
            return ExecuteNonQueryReturnDataTable(Command, null);
        }

        /// <summary>
        /// Uses the same open, switch and restore steps as ExecuteNonQuery, but loads the first
        /// result set into a new DataTable. A procedure that returns no result set gives an empty
        /// table with no columns.
        /// </summary>
        public static DataTable ExecuteNonQueryReturnDataTable(SqlCommand Command, string Database)
        {
            bool CloseConnection = false;
            string ConnDatabaseID = "";
            try
            {
                Command.CommandType = CommandType.StoredProcedure;
                
                if (Command.Connection.State != ConnectionState.Open)
                {
                    Command.Connection.Open();
                    CloseConnection = true;
                }

                if (Database != null && Database != "")
                {
                    ConnDatabaseID = Command.Connection.Database;
                    Command.Connection.ChangeDatabase(Database);
                }

                DataTable dt = new DataTable();
                // The adapter finds the connection already open and leaves it open, so closing
                // stays with the finally block.
                using (SqlDataAdapter adap = new SqlDataAdapter(Command))
                {
                    adap.Fill(dt);
                }
                // The table is built from data already read, so it is still usable after the
                // connection is closed or restored.
                return dt;
            }
            finally
            {
                if (Command.Connection != null)
                {
                    if (ConnDatabaseID != null && ConnDatabaseID != "")
                        Command.Connection.ChangeDatabase(ConnDatabaseID);
                    if (CloseConnection == true)
                        Command.Connection.Close();
                }
            }
        }

     


        #endregion

        #region ExecuteNonQueryReturnDataRow

        /// <summary>
        /// All overloads lead to ExecuteNonQueryReturnDataRow(SqlCommand, string), which keeps only
        /// the first row.
        /// </summary>
        public static DataRow ExecuteNonQueryReturnDataRow(string Connectionstring, SqlCommand Command)
        {
            return ExecuteNonQueryReturnDataRow(Connectionstring, Command, null);
        }

        public static DataRow ExecuteNonQueryReturnDataRow(string ConnectionString, SqlCommand Command, string Database)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                Command.Connection = conn;
                return ExecuteNonQueryReturnDataRow(Command, Database);
            }
        }

        public static DataRow ExecuteNonQueryReturnDataRow(SqlConnection Connection, SqlCommand Command)
        {
            Command.Connection = Connection;
            return ExecuteNonQueryReturnDataRow(Command, null);
        }

        public static DataRow ExecuteNonQueryReturnDataRow(SqlConnection Connection, SqlCommand Command, string Database)
        {
            Command.Connection = Connection;
            return ExecuteNonQueryReturnDataRow(Command, Database);
        }

        public static DataRow ExecuteNonQueryReturnDataRow(SqlCommand Command)
        {
            return ExecuteNonQueryReturnDataRow(Command, null);
        }

        /// <summary>
        /// Returns the first row of the first result set, or null when there are no rows. The row
        /// keeps its reference to its DataTable, so its column names can still be read.
        /// </summary>
        public static DataRow ExecuteNonQueryReturnDataRow(SqlCommand Command, string Database)
        {
            bool CloseConnection = false;
            string ConnDatabaseID = "";
            try
            {
                Command.CommandType = CommandType.StoredProcedure;
                
                if (Command.Connection.State != ConnectionState.Open)
                {
                    Command.Connection.Open();
                    CloseConnection = true;
                }

                if (Database != null && Database != "")
                {
                    ConnDatabaseID = Command.Connection.Database;
                    Command.Connection.ChangeDatabase(Database);
                }

                DataTable dt = new DataTable();
                using (SqlDataAdapter adap = new SqlDataAdapter(Command))
                {
                    adap.Fill(dt);
                }

                if (dt == null || dt.Rows.Count == 0)
                    return null;
                else
                    return dt.Rows[0];
            }
            finally
            {
                if (Command.Connection != null)
                {
                    if (ConnDatabaseID != null && ConnDatabaseID != "")
                        Command.Connection.ChangeDatabase(ConnDatabaseID);
                    if (CloseConnection == true)
                        Command.Connection.Close();
                }
            }
        }
        #endregion

        #region ExecuteScalar

        /// <summary>
        /// All overloads lead to ExecuteScalar(SqlCommand, string).
        /// </summary>
        public static object ExecuteScalar(string Connectionstring, SqlCommand Command)
        {
            return ExecuteScalar(Connectionstring, Command, null);
        }

        public static object ExecuteScalar(string ConnectionString, SqlCommand Command, string Database)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                Command.Connection = conn;
                return ExecuteScalar(Command, Database);
            }
        }

        public static object ExecuteScalar(SqlConnection Connection, SqlCommand Command)
        {
            Command.Connection = Connection;
            return ExecuteScalar(Command, null);
        }

        public static object ExecuteScalar(SqlConnection Connection, SqlCommand Command, string Database)
        {
            Command.Connection = Connection;
            return ExecuteScalar(Command, Database);
        }

        public static object ExecuteScalar(SqlCommand Command)
        {
            return ExecuteScalar(Command, null);
        }

        /// <summary>
        /// Returns the first column of the first row. The result is null when there is no row and
        /// DBNull.Value when that cell is SQL NULL, so callers must check for both.
        /// </summary>
        public static object ExecuteScalar(SqlCommand Command, string Database)
        {
            bool CloseConnection = false;
            string ConnDatabaseID = "";
            try
            {
                Command.CommandType = CommandType.StoredProcedure;
                
                if (Command.Connection.State != ConnectionState.Open)
                {
                    Command.Connection.Open();
                    CloseConnection = true;
                }

                if (Database != null && Database != "")
                {
                    ConnDatabaseID = Command.Connection.Database;
                    Command.Connection.ChangeDatabase(Database);
                }
                
                return Command.ExecuteScalar();
            }
            finally
            {
                if (Command.Connection != null)
                {
                    if (ConnDatabaseID != null && ConnDatabaseID != "")
                        Command.Connection.ChangeDatabase(ConnDatabaseID);
                    if (CloseConnection == true)
                        Command.Connection.Close();
                }
            }
        }

        #endregion

        #region SplitByGO

        /// <summary>
        /// Splits a T-SQL script into its batches at the lines that hold only the word GO
        /// </summary>
        /// <param name="Script">T-SQL script</param>
        /// <returns>The batches, empty ones left out; null when the script holds none</returns>
        public static string[] SplitByGO(string Script)
        {
            // Multiline makes ^ and $ match at each line, but $ matches only before a \n, so \r?
            // lets a CRLF line's trailing \r be part of the match. IgnoreCase accepts go or Go,
            // and spaces or tabs may surround the word, while lines such as GO 5 or GOTO stay in
            // the batch. For example, "select 1\r\nGO\r\nselect 2" splits into "select 1\r\n" and
            // "\nselect 2", and trimming turns these into two batches.
            string[] Batches = Regex.Split(Script ?? "", @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase)
                .Select(Batch => Batch.Trim())
                .Where(Batch => Batch.Length > 0)
                .ToArray();

            // A null, empty or GO-only script gives no batches and returns null rather than an
            // empty array.
            return (Batches.Length == 0) ? null : Batches;
        }

        #endregion

    }
}
