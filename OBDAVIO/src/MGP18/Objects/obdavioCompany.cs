/*
 * Models one company row from the SY01500 table of the DYNAMICS database, read through an SMO
 * server connection. Instances come from a static bulk loader, from constructors that look up a
 * single row by internal ID or by numeric ID, or from a constructor that takes all three values
 * directly. Each database path opens its own connection, runs one query, copies trimmed column
 * values into the private fields, and disconnects in a finally block. When a lookup finds no row,
 * the instance keeps its defaults of empty strings and zero.
 */
namespace OBDAVIO.MGP18.Objects
{
    using System;
    using System.Data;
    using Microsoft.SqlServer.Management.Common;
    using Microsoft.SqlServer.Management.Smo;
    using OBDAVIO.SQL.SMO;

    public class obdavioCompany
    {
        public string InterCompanyID
        {
            get { return _interCompanyID; }
        }
        public int CompanyID
        {
            get { return _companyID; }
        }
        public string CompanyName
        {
            get { return _companyName; }
        }
        #region Fields

        /// <summary>
        /// Defaults stay in place when a lookup constructor matches no row, so an empty ID with
        /// CompanyID 0 signals "not found".
        /// </summary>
        private string _interCompanyID = "";
        private int _companyID = 0;
        private string _companyName = "";

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Builds one instance per SY01500 row in result order, using the three-value constructor,
        /// and returns null rather than an empty array when there are no rows.
        /// </summary>
        public static obdavioCompany[] RetrieveAllCompanies(string ConnectionString)
        {
            // Variables.
            Server dbServer;
            DataSet companies;
            obdavioCompany[] allComp;

            // Connect.
            dbServer = obdavioSQLSMOConnection.ConnectToSQLServer(ConnectionString);

            try
            {
                // Query.
                companies = dbServer.Databases["DYNAMICS"].ExecuteWithResults("SELECT INTERID, CMPANYID, CMPNYNAM FROM SY01500");

                using (companies)
                {
                    // Returning inside the try still runs the finally, so the connection is closed
                    // on this early exit too.
                    if (companies == null || companies.Tables[0].Rows.Count == 0) return null;
                    allComp = new obdavioCompany[companies.Tables[0].Rows.Count];
                    for (int y = 0; y < companies.Tables[0].Rows.Count; y++)
                    {
                        allComp[y] = new obdavioCompany(
                                                                            companies.Tables[0].Rows[y].ItemArray[0].ToString().Trim(),
                                                                            Convert.ToInt32(companies.Tables[0].Rows[y].ItemArray[1].ToString()),
                                                                            companies.Tables[0].Rows[y].ItemArray[2].ToString().Trim()
                                                                            );
                    }
                    return allComp;
                }
            }
            finally
            {
                // Runs on success, early return or exception, so every call leaves the server
                // disconnected.
                if (dbServer != null) dbServer.ConnectionContext.Disconnect();
            }

        }

        /// <summary>
        /// Fills the instance from the row whose INTERID matches the given ID; with no match the
        /// fields keep their defaults.
        /// </summary>
        public obdavioCompany(
                                            string ConnectionString,
                                            string InternalCompanyID
                                            )
        {
            // Variables.
            Server dbServer;
            DataSet company;
            string query;
            
            // Query.
            query = string.Format("SELECT CMPANYID, CMPNYNAM FROM SY01500 WHERE INTERID = '{0}'", InternalCompanyID.Trim().Replace("'", "''"));
            
            // Connect.
            dbServer = obdavioSQLSMOConnection.ConnectToSQLServer(ConnectionString);

            try
            {
                // Query.
                company = dbServer.Databases["DYNAMICS"].ExecuteWithResults(query);

                using (company)
                {
                    if (company == null || company.Tables[0].Rows.Count == 0) return;
                    // Stores the argument exactly as passed, without the trim used to build the
                    // query.
                    _interCompanyID = InternalCompanyID;
                    _companyID = Convert.ToInt32(company.Tables[0].Rows[0].ItemArray[0].ToString());
                    _companyName = company.Tables[0].Rows[0].ItemArray[1].ToString().Trim();
                }
            }
            finally
            {
                if (dbServer != null) dbServer.ConnectionContext.Disconnect();
            }
        }

        /// <summary>
        /// Fills the instance from the row whose CMPANYID equals the given number, e.g. 2 produces
        /// "WHERE CMPANYID = 2".
        /// </summary>
        public obdavioCompany(
                                            string ConnectionString,
                                            int CompanyID
                                            )
        {
            // Variables.
            Server dbServer;
            DataSet company;
            string query;

            // Query.
            query = string.Format("SELECT INTERID, CMPNYNAM FROM SY01500 WHERE CMPANYID = {0}", CompanyID);

            // Connect.
            dbServer = obdavioSQLSMOConnection.ConnectToSQLServer(ConnectionString);

            try
            {
                // Query.
                company = dbServer.Databases["DYNAMICS"].ExecuteWithResults(query);

                using (company)
                {
                    // Only the first row is read; if several rows share the ID, the rest are
                    // ignored.
                    if (company == null || company.Tables[0].Rows.Count == 0) return;
                    _interCompanyID = company.Tables[0].Rows[0].ItemArray[0].ToString().Trim();
                    _companyID = CompanyID;
                    _companyName = company.Tables[0].Rows[0].ItemArray[1].ToString().Trim();
                }
            }
            finally
            {
                if (dbServer != null) dbServer.ConnectionContext.Disconnect();
            }
        }

        /// <summary>
        /// Assigns the values as given with no database access; the bulk loader uses it with values
        /// it has already trimmed and converted.
        /// </summary>
        public obdavioCompany(
                                            string InterCompanyID,
                                            int CompanyID,
                                            string CompanyName
                                            )
        {
            _interCompanyID = InterCompanyID;
            _companyID = CompanyID;
            _companyName = CompanyName;
        }
        #endregion Constructors
    }
}
