/*
 * Runs the installer's database work against a system database (SystemDB) and per-company
 * databases, mostly over ODBC and for a few calls through SqlClient. TestODBC must run first: it
 * stores a DSN connection string template holding the placeholder DBTOOPEN, and ConnectionTo
 * replaces that placeholder with a database name to give each method a fresh, unopened connection.
 * Most methods open one connection and run SQL built by string formatting, with EscapeSql doubling
 * quotes in text values. They then dispose the command and connection in finally.
 * GetSQLVersionAndKeys and UpdateRegistrationKeys share the static registration fields, which hold
 * the last values read or written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Data.SqlClient;
using OBDAVIO.AlnonixInstaller.V10.Properties;
using OBDAVIO.SQL;

namespace OBDAVIO.AlnonixInstaller.V10
{
    static class DataAccess
    {
        /// <summary>
        /// Name of the system database; it must be set before TestODBC and before every
        /// system-level query, since each passes it to ConnectionTo.
        /// </summary>
        internal static string SystemDB;
        private static Settings _appSettings = new Settings();
        /// <summary>
        /// Connection string template set by TestODBC, holding the literal DBTOOPEN where
        /// ConnectionTo puts a database name. Until TestODBC runs it is empty, so connections built
        /// from it have no DSN.
        /// </summary>
        private static string DynConnectionString = "";
        /// <summary>
        /// Cached registration data, reset and filled by GetSQLVersionAndKeys and overwritten by
        /// UpdateRegistrationKeys; AlnonixSQLVersion has the form major.minor.build.
        /// </summary>
        internal static string AlnonixSQLVersion = "";
        internal static string AlnonixCompanyName = "";
        internal static Int32 AlnonixNumberOfUsers = 0;
        /// <summary>
        /// Five key slots read from obdavioFLST_RegKey_1 through obdavioFLST_RegKey_5;
        /// UpdateRegistrationKeys replaces the whole array with the unescaped values it is given.
        /// </summary>
        internal static string[] EncryptedAlnonixRegKeys = new string[5];
        /// <summary>
        /// Set true only when reading the registration table throws; an empty table leaves it
        /// false.
        /// </summary>
        internal static bool NewInstall = false;

        /// <summary>
        /// Runs the stored procedures obdavioSYSSP00000_BindDefaults and then
        /// obdavioSYSSP00000_Grant in the company database. The ODBC connection is opened only to
        /// learn the server and database names. Those names build a SqlClient connection string
        /// that logs in as sa with Installer.SqlPassword. Failures go to the event log and are not
        /// rethrown, so callers cannot tell whether the procedures ran.
        /// </summary>
        internal static void BindAndGrant(string Company)
        {
            OdbcConnection Conn = ConnectionTo(Company);
            Conn.Open();
            using(SqlConnection SqlConn = new SqlConnection())
            {
                SqlConn.ConnectionString = String.Format("Data Source={0};Initial Catalog={1};User ID=sa;Password={2};", Conn.DataSource, Conn.Database, Installer.SqlPassword);
                SqlCommand BindCommand = new SqlCommand("obdavioSYSSP00000_BindDefaults", SqlConn) { CommandType = CommandType.StoredProcedure, CommandTimeout = _appSettings.SQLCommandTimeoutSeconds };
                // The ODBC connection is closed before the SqlClient one opens, since DataSource
                // and Database have already been read from it.
                Conn.Close();
                try
                {
                    SqlConn.Open();
                    BindCommand.ExecuteScalar();
                    // Grant runs only after BindDefaults returns; an exception from the first
                    // skips the second.
                    BindCommand = new SqlCommand("obdavioSYSSP00000_Grant", SqlConn) { CommandType = CommandType.StoredProcedure, CommandTimeout = _appSettings.SQLCommandTimeoutSeconds };
                    BindCommand.ExecuteScalar();
                    SqlConn.Close();
                }
                catch (Exception e)
                {
                    Installer.WriteEventLogError(String.Format("Error binding defaults and granting permissions in {0}: {1}", Company, e.Message));
                }
                finally
                {
                    if (Conn != null)
                    {
                        Conn.Dispose();
                    }
                    if (BindCommand != null)
                    {
                        BindCommand.Dispose();
                    }
                    if (SqlConn != null)
                    {
                        SqlConn.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new, unopened connection by replacing DBTOOPEN in the template, so
        /// DataBase=DBTOOPEN becomes DataBase=COMP1 for COMP1. The caller owns the connection and
        /// must dispose it.
        /// </summary>
        private static OdbcConnection ConnectionTo(string DatabaseName)
        {
            OdbcConnection Out = new OdbcConnection(DynConnectionString.Replace("DBTOOPEN", DatabaseName));
            // Fifteen seconds to connect; WriteSQL raises this to 30 on its own connection.
            Out.ConnectionTimeout = 15;
            return Out;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; it's becomes
        /// it''s, and null becomes an empty string.
        /// </summary>
        private static string EscapeSql(string Value)
        {
            return Value == null ? "" : Value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the trimmed INTERID of each company that has a row in obdavioSYSTB00000_Install
        /// and whose database exists in master..sysdatabases. No matches give an empty array;
        /// failures reach the caller after cleanup.
        /// </summary>
        internal static string[] GetCompaniesWithAlnonix()
        {
            OdbcConnection Conn = ConnectionTo(SystemDB);
            OdbcCommand Command = obdavioODBCCommand("select DYN.INTERID from SY01500 as DYN inner join obdavioSYSTB00000_Install as INST on DYN.CMPANYID = INST.CMPANYID inner join master..sysdatabases as MST on DYN.INTERID = MST.name", Conn);
            ArrayList Out = new ArrayList();
            try
            {
                Conn.Open();
                OdbcDataReader CompReader = Command.ExecuteReader();
                while (CompReader.Read())
                {
                    Out.Add(CompReader[0].ToString().Trim());
                }
                return (string[])Out.ToArray(typeof(string));
            }
            finally
            {
                if (Command != null)
                {
                    Command.Dispose();
                }
                if (Conn != null)
                {
                    Conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads every row of obdavioCOMTB_Install_Modules from the company database; Fill opens
        /// and closes the connection itself. Any exception, such as a missing table, returns null
        /// instead of a table, so callers must check for null.
        /// </summary>
        internal static DataTable GetModulesInstalled(string Company)
        {
            OdbcConnection Conn = ConnectionTo(Company);
            OdbcDataAdapter Adp = new OdbcDataAdapter(obdavioODBCCommand("select * from obdavioCOMTB_Install_Modules", Conn));
            DataTable dt = new DataTable();
            try
            {
                Adp.Fill(dt);
                return dt;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (Adp != null)
                {
                    Adp.Dispose();
                    Adp = null;
                }

                if (Conn != null)
                {
                    Conn.Dispose();
                    Conn = null;
                }
            }
        }

        /// <summary>
        /// Resets every cached registration field, then reads the first row of
        /// obdavioSYSTB00000_RegKeys from the system database. With no rows the fields stay blank
        /// and NewInstall stays false. Any exception sets NewInstall true, including a conversion
        /// error after some fields were already filled.
        /// </summary>
        internal static void GetSQLVersionAndKeys()
        {
            OdbcConnection Conn = ConnectionTo(SystemDB);
            OdbcCommand Command = obdavioODBCCommand("select * from obdavioSYSTB00000_RegKeys", Conn);
            AlnonixSQLVersion = "";
            AlnonixCompanyName = "";
            AlnonixNumberOfUsers = 0;
            EncryptedAlnonixRegKeys[0] = "";
            EncryptedAlnonixRegKeys[1] = "";
            EncryptedAlnonixRegKeys[2] = "";
            EncryptedAlnonixRegKeys[3] = "";
            EncryptedAlnonixRegKeys[4] = "";
            NewInstall = false;
            try
            {
                Conn.Open();
                OdbcDataReader CompReader = Command.ExecuteReader();
                if (CompReader.HasRows)
                {
                    CompReader.Read();
                    // Joins the three version columns, so 10, 0 and 3 give 10.0.3.
                    AlnonixSQLVersion = String.Format("{0}.{1}.{2}", CompReader["versionMajor"].ToString(), CompReader["versionMinor"].ToString(), CompReader["versionBuild"].ToString());
                    AlnonixCompanyName = CompReader["CMPNYNAM"].ToString();
                    // Rows with versionMajor 12 or above keep the user count in
                    // obdavioFLIN_MaxNoUsers, lower versions in MXNUISYS. Convert.ToInt16 throws
                    // for values outside the Int16 range, which lands in the catch.
                    if (Convert.ToInt32(CompReader["versionMajor"].ToString()) >= 12)
                    {
                        AlnonixNumberOfUsers = Convert.ToInt16(CompReader["obdavioFLIN_MaxNoUsers"].ToString());
                    }
                    else
                    {
                        AlnonixNumberOfUsers = Convert.ToInt16(CompReader["MXNUISYS"].ToString());
                    }
                    EncryptedAlnonixRegKeys[0] = CompReader["obdavioFLST_RegKey_1"].ToString();
                    EncryptedAlnonixRegKeys[1] = CompReader["obdavioFLST_RegKey_2"].ToString();
                    EncryptedAlnonixRegKeys[2] = CompReader["obdavioFLST_RegKey_3"].ToString();
                    EncryptedAlnonixRegKeys[3] = CompReader["obdavioFLST_RegKey_4"].ToString();
                    EncryptedAlnonixRegKeys[4] = CompReader["obdavioFLST_RegKey_5"].ToString();
                    NewInstall = false;
                }
            }
            catch (Exception)
            {
                NewInstall = true;
            }
            finally
            {
                if (Command != null)
                {
                    Command.Dispose();
                    Command = null;
                }
                if (Conn != null)
                {
                    Conn.Dispose();
                    Conn = null;
                }
            }
        }

        /// <summary>
        /// Lists the databases on the server that contain a table named DU000020. It reads the
        /// server name from an ODBC connection to master, then uses SqlClient as sa to query
        /// sys.databases for state 0. For each such database it runs a batch that switches database
        /// and copies the table name into an output parameter.
        /// </summary>
        internal static List<string> GetSystemDatabases()
        {
            List<string> Out = new List<string>();
            using (OdbcConnection ConnMaster = ConnectionTo("master"))
            {
                ConnMaster.Open();
                using (SqlConnection Conn = new SqlConnection())
                {
                    Conn.ConnectionString = String.Format("Data Source={0};Initial Catalog={1};User ID=sa;Password={2};", ConnMaster.DataSource,ConnMaster.Database,Installer.SqlPassword);
                    using (SqlCommand Command = new SqlCommand("select * from sys.databases where state = 0", Conn))
                    {
                        using (DataTable dt = new DataTable())
                        {
                            using (SqlDataAdapter Adp = new SqlDataAdapter(Command))
                            {
                                Adp.Fill(dt);
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    for (int i = 0; i < dt.Rows.Count; i++)
                                    {
                                        // Closing brackets in the name are doubled so it stays
                                        // inside [ ], so a]b becomes [a]]b].
                                        using (SqlCommand Comm2 = new SqlCommand(String.Format("use [{0}] select @Name = [name] from sys.tables where name = 'DU000020'", dt.Rows[i]["name"].ToString().Replace("]", "]]")), Conn))
                                        {
                                            SqlParameter Param = new SqlParameter("@Name", SqlDbType.VarChar, 100) { Direction = ParameterDirection.Output };
                                            Comm2.Parameters.Add(Param);
                                            try
                                            {
                                                // The connection is opened and closed around each
                                                // lookup; an exception from any one database ends
                                                // the whole listing.
                                                Conn.Open();
                                                Comm2.ExecuteNonQuery();
                                                // When the table is absent the select assigns
                                                // nothing, the parameter comes back as DBNull whose
                                                // text is empty, and the database is skipped.
                                                if (Param.Value != null && Param.Value.ToString().Trim().Length != 0)
                                                {
                                                    Out.Add(dt.Rows[i]["name"].ToString().Trim());
                                                }
                                            }
                                            finally
                                            {
                                                Conn.Close();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return Out;
        }

        /// <summary>
        /// Counts install rows for companies other than CompanyChecking whose module column is 1.
        /// The column name is built from ModuleID, so 7 reads obdavioFLBO_Module_7, and a column
        /// that does not exist makes the query fail. Returns true when the count is above zero.
        /// </summary>
        internal static bool IsInstalledInOtherCompany(Int32 ModuleID, string CompanyChecking)
        {
            bool Out;
            OdbcConnection Conn = ConnectionTo(SystemDB);
            OdbcCommand Command = obdavioODBCCommand(String.Format("select isnull(count(*),0) from obdavioSYSTB00000_Install as INST inner join SY01500 as SYS on INST.CMPANYID = SYS.CMPANYID WHERE SYS.INTERID <> '{0}' and obdavioFLBO_Module_{1} = 1", EscapeSql(CompanyChecking), ModuleID), Conn);
            try
            {
                Conn.Open();
                // count(*) arrives as a boxed Int32, which the cast unboxes.
                Out = (Int32)Command.ExecuteScalar() > 0;
            }
            finally
            {
                if (Command != null)
                {
                    Command.Dispose();
                }
                if (Conn != null)
                {
                    Conn.Dispose();
                }
            }
            return Out;
        }

        /// <summary>
        /// Returns true only when the company's CMPANYID in SY01500 equals -1; an unknown company
        /// gives a null scalar and false.
        /// </summary>
        internal static bool IsTestCompany(string Company)
        {
            bool Out = false;
            using (OdbcConnection Conn = ConnectionTo(SystemDB))
            {
                using (OdbcCommand Comm = new OdbcCommand(String.Format("select CMPANYID from SY01500 where INTERID = '{0}'", EscapeSql(Company)), Conn))
                {
                    Conn.Open();
                    object Obj = Comm.ExecuteScalar();
                    Conn.Close();
                    if (Obj != null && Convert.ToInt32(Obj) == -1)
                    {
                        Out = true;
                    }
                }
            }
            return Out;
        }

        /// <summary>
        /// Returns the row count of obdavioSYSTB00000_Install; failures reach the caller.
        /// </summary>
        internal static Int32 NumberOfInstallations()
        {
            OdbcConnection Conn = ConnectionTo(SystemDB);
            OdbcCommand Command = obdavioODBCCommand("select count(*) from obdavioSYSTB00000_Install", Conn);
            Int32 Out;
            try
            {
                Conn.Open();
                Out = (Int32)Command.ExecuteScalar();
            }
            finally
            {
                if (Conn != null)
                {
                    Conn.Dispose();
                }
                if (Command != null)
                {
                    Command.Dispose();
                }
            }
            return Out;
        }
        /// <summary>
        /// Deletes the SY02000 rows with ALTDICID 2387 for the given company. The joins through
        /// SY01500 and master..sysdatabases delete nothing when the company or its database is
        /// absent.
        /// </summary>
        [Obsolete]
        internal static void RemoveAlternatesFromSelectedCompany(string Company)
        {
            OdbcConnection Conn = ConnectionTo(SystemDB);
            string Query = String.Format("delete SY02000 from SY02000 as ALT inner join SY01500 as CMP on CMP.CMPANYID = ALT.CMPANYID inner join master..sysdatabases as SYS on CMP.INTERID = SYS.[name] where CMP.INTERID = '{0}' and ALT.ALTDICID = 2387", EscapeSql(Company));
            OdbcCommand Command = obdavioODBCCommand(Query, Conn);

            try
            {
                Conn.Open();
                Command.ExecuteNonQuery();
                Conn.Close();
            }
            finally
            {
                if (Conn != null)
                {
                    Conn.Dispose();
                }
                if (Command != null)
                {
                    Command.Dispose();
                }
            }

        }

        /// <summary>
        /// Deletes the company's row from obdavioSYSTB00000_Install; a company missing from SY01500
        /// or without a database on the server deletes nothing.
        /// </summary>
        internal static void RemoveInstallRecord(string Company)
        {
            OdbcConnection Conn = ConnectionTo(SystemDB);
            OdbcCommand Command = obdavioODBCCommand(String.Format("delete obdavioSYSTB00000_Install from obdavioSYSTB00000_Install as INST inner join SY01500 as CMP on CMP.CMPANYID = INST.CMPANYID inner join master..sysdatabases as SYS on CMP.INTERID = SYS.[name] where CMP.INTERID = '{0}'", EscapeSql(Company)), Conn);
            try
            {
                Conn.Open();
                Command.ExecuteNonQuery();
                Conn.Close();
            }
            finally
            {
                if (Conn != null)
                {
                    Conn.Dispose();
                }
                if (Command != null)
                {
                    Command.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns CMPANYID, CMPNYNAM and INTERID for each company in SY01500 whose database exists
        /// on the server; Fill opens and closes the connection.
        /// </summary>
        internal static DataTable RetrieveCompanies()
        {
            OdbcConnection Conn = ConnectionTo(SystemDB);
            OdbcCommand Command = obdavioODBCCommand("select CMP.CMPANYID, CMP.CMPNYNAM, CMP.INTERID from SY01500 as CMP inner join master..sysdatabases as SYS on CMP.INTERID = SYS.[name]", Conn);
            try
            {
                OdbcDataAdapter CompanyAdapter = new OdbcDataAdapter(Command);
                DataTable CompanyTable = new DataTable();
                CompanyAdapter.Fill(CompanyTable);
                CompanyAdapter.Dispose();
                return CompanyTable;
            }
            finally
            {
                if (Command != null)
                {
                    Command.Dispose();
                    Command = null;
                }
                if (Conn != null)
                {
                    Conn.Dispose();
                    Conn = null;
                }
            }
        }

        /// <summary>
        /// Shorthand overloads defaulting to plain text and no parameters; each one builds an
        /// unopened command with the configured SQLCommandTimeoutSeconds.
        /// </summary>
        private static OdbcCommand obdavioODBCCommand(string CommandText, OdbcConnection Connection)
        {
            return obdavioODBCCommand(CommandText, CommandType.Text, null, Connection);
        }

        private static OdbcCommand obdavioODBCCommand(string CommandText, CommandType Commandtype, OdbcConnection Connection)
        {
            return obdavioODBCCommand(CommandText, Commandtype, null, Connection);
        }

        /// <summary>
        /// Params are added in order when given; ODBC parameters are positional, so their order
        /// must match the ? markers in the text.
        /// </summary>
        private static OdbcCommand obdavioODBCCommand(string CommandText, CommandType Commandtype, OdbcParameter[] Params, OdbcConnection Connection)
        {
            OdbcCommand Out = new OdbcCommand()
            {
                CommandTimeout = _appSettings.SQLCommandTimeoutSeconds,
                CommandText = CommandText,
                CommandType = Commandtype
            };

            if (Params != null)
            {
                Out.Parameters.AddRange(Params);
            }

            Out.Connection = Connection;
            return Out;
        }

        /// <summary>
        /// Stores the DSN template, logging in as sa with the given password, then opens and
        /// disposes a connection to SystemDB. An open failure is not caught, so the exception
        /// itself is the test result. The template stays set even then, and every other method
        /// builds its connections from it.
        /// </summary>
        internal static void TestODBC(string ODBC, string Password)
        {
            //Build dynamic ODBC connection string
            DynConnectionString = String.Format("dsn={0};UID={1};PWD={2};DataBase={3}", ODBC, "sa", Password, "DBTOOPEN");
            OdbcConnection Conn = ConnectionTo(SystemDB);

            //Open and close to TEST Connection String **IMPORTANT**
            try
            {
                Conn.Open();
            }
            finally
            {
                Conn.Dispose();
            }
        }

        /// <summary>
        /// Two steps against SY02000 for one company. First it deletes the rows for ResType and
        /// ResID, unless that user already has a row with ALTDICID 2387 and ALIAS equal to ResID.
        /// Then it inserts one row for each SY01400 user with a non-empty USERID who has no row for
        /// ResType and ResID. The connection is opened and closed around each step.
        /// </summary>
        [Obsolete]
        internal static void TurnOnAlternates(Int32 ResType, Int32 ResID, string Company)
        {
            OdbcConnection Conn = ConnectionTo(SystemDB);
            string ClearSql = String.Format("delete SY02000 from SY02000 as SY inner join SY01500 as SYS on SY.CMPANYID = SYS.CMPANYID WHERE SYS.INTERID = '{2}' AND SY.RESTYPE={0} AND SY.RESID={1} and not exists(select CMPANYID from SY02000 where RESTYPE={0} and RESID={1} and ALTDICID=2387 and ALIAS={1} and USERID = SY.USERID) ", ResType.ToString(), ResID.ToString(), EscapeSql(Company));
            OdbcCommand Command = obdavioODBCCommand(ClearSql, Conn);
            try
            {
                //Clear out Alternates
                Conn.Open();
                Command.ExecuteNonQuery();
                Conn.Close();
                // The insert is built from two pieces joined with a space; the second supplies the
                // subquery after not exists.
                ClearSql = String.Format("insert into SY02000 select SYS.CMPANYID,USERS.USERID,0 as DICTID, {0} as THISRESTYPE ,{1} AS THISRESID,0 AS THISALIAS,2387 as THISALTDICT from SY01500 as SYS inner join master..sysdatabases as DB on DB.[name]=SYS.INTERID inner join SY01400 as USERS on USERS.USERID <> '' WHERE SYS.INTERID = '{2}' and not exists ", ResType.ToString(), ResID.ToString(), EscapeSql(Company));
                string WhereClause = String.Format(" (select CMPANYID from SY02000 where CMPANYID = SYS.CMPANYID and USERID = USERS.USERID and RESTYPE = {0} and RESID = {1} )", ResType.ToString(), ResID.ToString());
                Command = obdavioODBCCommand(String.Format("{0} {1}", ClearSql, WhereClause), Conn);
                //Insert Back in Alternates
                Conn.Open();
                Command.ExecuteNonQuery();
                Conn.Close();
            }
            finally
            {
                if (Conn != null)
                {
                    Conn.Dispose();
                }
                if (Command != null)
                {
                    Command.Dispose();
                }
            }
        }

        /// <summary>
        /// Records which modules are on for a company, first in obdavioSYSTB00000_Install in the
        /// system database and then in obdavioCOMTB_Install_Modules in the company database. The
        /// company id is looked up by INTERID; an unknown company gives a null scalar, which
        /// Convert.ToInt16 turns into 0.
        /// </summary>
        internal static void UpdateInstallTables(string Company, AlnonixModule[] Modules)
        {
            //First - Clear out existent data and add new data
            OdbcConnection Conn = ConnectionTo(SystemDB);
            OdbcCommand Command = obdavioODBCCommand(String.Format(@"select CMPANYID from SY01500 where INTERID = '{0}'", EscapeSql(Company)), Conn);
            Int16 CpnyID = 0;
            try
            {
                Conn.Open();
                CpnyID = Convert.ToInt16(Command.ExecuteScalar());
                // Builds one batch: a company without a row gets an insert of its id followed by
                // 100 zeros and then an update, otherwise only the update runs. For id 3 with
                // module 5 on and 7 off, both updates read set
                // obdavioFLBO_Module_5=1,obdavioFLBO_Module_7=0 where CMPANYID = 3.
                StringBuilder Query = new StringBuilder();
                Query.Append(@"if not exists(select CMPANYID from obdavioSYSTB00000_Install where CMPANYID = ");
                Query.Append(CpnyID.ToString());
                Query.Append(@") begin insert into obdavioSYSTB00000_Install select ");
                Query.Append(CpnyID.ToString());
                // The insert names no columns, so it succeeds only when the table has the id
                // column plus exactly 100 more.
                for (int i = 0; i < 100; i++)
                {
                    //INSERT DEFAULT VALUE FOR NEW COMPANIES - NEW MODULES LATER ON
                    Query.Append(",0");
                }
                Query.Append(@" update obdavioSYSTB00000_Install set ");
                for (int i = 0; i < Modules.Length; i++)
                {
                    Query.Append(@"obdavioFLBO_Module_");
                    Query.Append(Modules[i].ModuleID.ToString());
                    Query.Append(@"=");
                    Query.Append(Modules[i].FinallyOn ? @"1" : @"0");
                    if (i != (Modules.Length - 1))
                    {
                        Query.Append(",");
                    }
                }
                Query.Append(@" where CMPANYID = ");
                Query.Append(CpnyID.ToString());
                Query.Append(@" end else ");
                Query.Append(@" begin update obdavioSYSTB00000_Install set ");
                for (int i = 0; i < Modules.Length; i++)
                {
                    Query.Append(@"obdavioFLBO_Module_");
                    Query.Append(Modules[i].ModuleID.ToString());
                    Query.Append(@"=");
                    Query.Append(Modules[i].FinallyOn ? @"1" : @"0");
                    if (i != (Modules.Length - 1))
                    {
                        Query.Append(",");
                    }
                }
                Query.Append(@" where CMPANYID = ");
                Query.Append(CpnyID.ToString());
                Query.Append(" end");
                Command = obdavioODBCCommand(Query.ToString(), Conn);
                Command.ExecuteNonQuery();
                Conn.Close();
            }
            finally
            {
                if (Conn != null)
                {
                    Conn.Dispose();
                }
                if (Command != null)
                {
                    Command.Dispose();
                }
            }

            // Second phase, on a new connection to the company database, running one statement per
            // module.
            Conn = ConnectionTo(Company);
            try
            {
                Conn.Open();
                for (int i = 0; i < Modules.Length; i++)
                {
                    // A module that ends off gets Installed = 0 on an existing row, keeping
                    // Previously_Installed, or a new row of module, 0, 0. A module that ends on
                    // gets Installed = 1 and Previously_Installed = 1, or a new row of module, 1,
                    // 1.
                    if (!Modules[i].FinallyOn)
                    {
                        Command = obdavioODBCCommand(String.Format(@"if exists(select Module from obdavioCOMTB_Install_Modules where Module = {0}) begin update obdavioCOMTB_Install_Modules set Installed = {1} where Module = {0} end else begin insert into obdavioCOMTB_Install_Modules select {0}, {1}, {2} end", Modules[i].ModuleID.ToString(), Modules[i].FinallyOn ? "1" : "0", Modules[i].FinallyOn ? "1" : "0"), Conn);
                    }
                    else
                    {
                        Command = obdavioODBCCommand(String.Format(@"if exists(select Module from obdavioCOMTB_Install_Modules where Module = {0}) begin update obdavioCOMTB_Install_Modules set Installed = {1}, Previously_Installed = {3} where Module = {0} end else begin insert into obdavioCOMTB_Install_Modules select {0}, {1}, {2} end", Modules[i].ModuleID.ToString(), Modules[i].FinallyOn ? "1" : "0", Modules[i].FinallyOn ? "1" : "0", Modules[i].FinallyOn ? "1" : "1"), Conn);
                    }
                    Command.ExecuteNonQuery();
                }
                Conn.Close();
            }
            finally
            {
                if (Conn != null)
                {
                    Conn.Dispose();
                }
                if (Command != null)
                {
                    Command.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes the company name, user count, five keys and optionally the version to
        /// obdavioSYSTB00000_RegKeys, updating when any row exists and inserting otherwise. The
        /// static fields are assigned before the write, so they hold the new values even if it
        /// fails.
        /// </summary>
        internal static void UpdateRegistrationKeys(string CompanyName, Int32 Users, string RegKey1, string RegKey2, string RegKey3, string RegKey4, string RegKey5, Int32 Major, Int32 Minor, Int32 Build)
        {
            // Major part of Installer.InstallVersion, so 12.1.0 gives 12; a version without a dot
            // makes Substring throw.
            int MajorInstalling = Convert.ToInt32(Installer.InstallVersion.Substring(0, Installer.InstallVersion.IndexOf('.')));
            AlnonixCompanyName = CompanyName;
            AlnonixNumberOfUsers = Users;
            string[] RegKeys = { RegKey1, RegKey2, RegKey3, RegKey4, RegKey5 };
            // The array keeps the keys as given; only the local copies below are quote-escaped for
            // the SQL.
            EncryptedAlnonixRegKeys = RegKeys;
            RegKey1 = EscapeSql(RegKey1);
            RegKey2 = EscapeSql(RegKey2);
            RegKey3 = EscapeSql(RegKey3);
            RegKey4 = EscapeSql(RegKey4);
            RegKey5 = EscapeSql(RegKey5);
            OdbcConnection Conn = ConnectionTo(SystemDB);
            StringBuilder Query = new StringBuilder();

            Query.Append("if exists (select top 1 CMPNYNAM from obdavioSYSTB00000_RegKeys) begin");
            OdbcCommand Command;
            // All three version parts being zero leaves the stored version unchanged on update.
            // The installing major picks the user column: obdavioFLIN_MaxNoUsers at 12 or above,
            // MXNUISYS below.
            if (Major == 0 && Minor == 0 && Build == 0)
            {
                if (MajorInstalling >= 12)
                {
                    Query.Append(String.Format(" update obdavioSYSTB00000_RegKeys set CMPNYNAM ='{0}', obdavioFLIN_MaxNoUsers={1}, obdavioFLST_RegKey_1='{2}', obdavioFLST_RegKey_2='{3}', obdavioFLST_RegKey_3='{4}', obdavioFLST_RegKey_4='{5}', obdavioFLST_RegKey_5='{6}'", CompanyName.Replace("'", "''"), Users, RegKey1, RegKey2, RegKey3, RegKey4, RegKey5));
                }
                else
                {
                    Query.Append(String.Format(" update obdavioSYSTB00000_RegKeys set CMPNYNAM ='{0}', MXNUISYS={1}, obdavioFLST_RegKey_1='{2}', obdavioFLST_RegKey_2='{3}', obdavioFLST_RegKey_3='{4}', obdavioFLST_RegKey_4='{5}', obdavioFLST_RegKey_5='{6}'", CompanyName.Replace("'", "''"), Users, RegKey1, RegKey2, RegKey3, RegKey4, RegKey5));
                }
            }
            else
            {
                if (MajorInstalling >= 12)
                {
                    Query.Append(String.Format(" update obdavioSYSTB00000_RegKeys set CMPNYNAM ='{0}', obdavioFLIN_MaxNoUsers={1}, obdavioFLST_RegKey_1='{2}', obdavioFLST_RegKey_2='{3}', obdavioFLST_RegKey_3='{4}', obdavioFLST_RegKey_4='{5}', obdavioFLST_RegKey_5='{6}', versionMajor={7}, versionMinor={8}, versionBuild={9}", CompanyName.Replace("'", "''"), Users, RegKey1, RegKey2, RegKey3, RegKey4, RegKey5, Major, Minor, Build));
                }
                else
                {
                    Query.Append(String.Format(" update obdavioSYSTB00000_RegKeys set CMPNYNAM ='{0}', MXNUISYS={1}, obdavioFLST_RegKey_1='{2}', obdavioFLST_RegKey_2='{3}', obdavioFLST_RegKey_3='{4}', obdavioFLST_RegKey_4='{5}', obdavioFLST_RegKey_5='{6}', versionMajor={7}, versionMinor={8}, versionBuild={9}", CompanyName.Replace("'", "''"), Users, RegKey1, RegKey2, RegKey3, RegKey4, RegKey5, Major, Minor, Build));
                }
            }

            Query.Append(" end else begin");

            // Legacy layout for versions before 8.00.00
                if (Major < 8 && Installer.ExtendedInstalledVersion < 80000 && Installer.ExtendedInstalledVersion != 0) {
                    if (MajorInstalling >= 12) {
                        Query.Append(String.Format(" insert into obdavioSYSTB00000_RegKeys select CMPNYNAM ='{0}', obdavioFLIN_MaxNoUsers={1}, obdavioFLST_RegKey_1='{2}', obdavioFLST_RegKey_2='{3}', obdavioFLST_RegKey_3='{4}', obdavioFLST_RegKey_4='{5}', obdavioFLST_RegKey_5='{6}', versionMajor={7}, versionMinor={8}, versionBuild={9},0,0,0", CompanyName.Replace("'", "''"), Users,
                            RegKey1, RegKey2, RegKey3, RegKey4, RegKey5, Major, Minor, Build));
                    } else {
                        Query.Append(String.Format(" insert into obdavioSYSTB00000_RegKeys select CMPNYNAM ='{0}', MXNUISYS={1}, obdavioFLST_RegKey_1='{2}', obdavioFLST_RegKey_2='{3}', obdavioFLST_RegKey_3='{4}', obdavioFLST_RegKey_4='{5}', obdavioFLST_RegKey_5='{6}', versionMajor={7}, versionMinor={8}, versionBuild={9},0,0,0", CompanyName.Replace("'", "''"),
                            Users, RegKey1, RegKey2, RegKey3, RegKey4, RegKey5, Major, Minor, Build));
                    }
                } else {
                    if (MajorInstalling >= 12) {
                        Query.Append(String.Format(" insert into obdavioSYSTB00000_RegKeys select CMPNYNAM ='{0}', obdavioFLIN_MaxNoUsers={1}, obdavioFLST_RegKey_1='{2}', obdavioFLST_RegKey_2='{3}', obdavioFLST_RegKey_3='{4}', obdavioFLST_RegKey_4='{5}', obdavioFLST_RegKey_5='{6}', versionMajor={7}, versionMinor={8}, versionBuild={9}", CompanyName.Replace("'", "''"), Users,
                            RegKey1, RegKey2, RegKey3, RegKey4, RegKey5, Major, Minor, Build));
                    } else {
                        Query.Append(String.Format(" insert into obdavioSYSTB00000_RegKeys select CMPNYNAM ='{0}', MXNUISYS={1}, obdavioFLST_RegKey_1='{2}', obdavioFLST_RegKey_2='{3}', obdavioFLST_RegKey_3='{4}', obdavioFLST_RegKey_4='{5}', obdavioFLST_RegKey_5='{6}', versionMajor={7}, versionMinor={8}, versionBuild={9}", CompanyName.Replace("'", "''"),
                            Users, RegKey1, RegKey2, RegKey3, RegKey4, RegKey5, Major, Minor, Build));
                    }
                }

            Query.Append(" end");
            Command = obdavioODBCCommand(Query.ToString(), Conn);
            try
            {
                Conn.Open();
                Command.ExecuteNonQuery();
            }
            finally
            {
                if (Command != null)
                {
                    Command.Dispose();
                    Command = null;
                }
                if (Conn != null)
                {
                    Conn.Dispose();
                    Conn = null;
                }
            }
        }

        /// <summary>
        /// Splits the script with obdavioSQLProcedure.SplitByGO and runs each returned piece as its
        /// own command in order; a null result runs nothing. No transaction wraps the batches, so a
        /// failure stops the rest but leaves earlier batches applied.
        /// </summary>
        internal static void WriteSQL(string Command, string Company)
        {
            OdbcConnection Conn = ConnectionTo(Company);
            Conn.ConnectionTimeout = 30;
            OdbcCommand Comm = null;
            try
            {
                Conn.Open();
                string[] commands = obdavioSQLProcedure.SplitByGO(Command);
                if (commands != null)
                {
                    for (int i = 0; i < commands.Length; i++)
                    {
                        Comm = obdavioODBCCommand(commands[i], Conn);
                        Comm.ExecuteNonQuery();
                    }
                }
                Conn.Close();
            }
            finally
            {
                if (Comm != null)
                {
                    Comm.Dispose();
                }
                if (Conn != null)
                {
                    Conn.Dispose();
                }
            }
        }
    }
}
