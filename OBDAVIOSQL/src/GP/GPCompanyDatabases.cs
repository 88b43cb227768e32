using System.Data.Odbc;
using System.Data;
using System;
using System.Collections;

namespace OBDAVIO.SQL.GP
{

        /// <summary>
        /// Class for holding a collection of GP Company Databases
        /// </summary>
    public class GPCompanyDatabases
    {
        #region member variables
        private ArrayList _companies = null;
        /// <summary>
        /// The inner join keeps only company rows whose INTERID matches an existing database name
        /// on the server, so companies without a database are left out.
        /// </summary>
        private static string _command = "select INTERID, CMPANYID, CMPNYNAM from DYNAMICS..SY01500 inner join master..sysdatabases on INTERID = name";
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public GPCompanyDatabases()
        {
            _companies = new ArrayList();
        }
        #endregion

        #region methods

        /// <summary>
        /// Add a GPCompanyDB to the collection of companies
        /// </summary>
        /// <param name="Company">A GPCompanyDB object representing a GP company</param>
        public void Add(GPCompanyDB Company)
        {
            // Add rejects null, so the casts in the lookup and indexer never see a null entry
            // added here.
            if (Company == null)
               throw new ArgumentNullException("GPCompanyDatabases.Add encountered parameter Company that has a null value");

            _companies.Add(Company);
        }

        /// <summary>
        /// Clear out all saved companies
        /// </summary>
        public void Clear()
        {
            // Clear replaces the list instead of emptying it, so _companies is never null after
            // construction.
            _companies = new ArrayList();
        }

        /// <summary>
        /// Get the InterCompany ID from the company name.
        /// </summary>
        /// <param name="CompanyName">The full name of the company</param>
        /// <returns>A string representing the InterCompany id of the company that was passed in</returns>
        public string GetInterIDFromName(string CompanyName)
        {
            // This is a linear search where the first match wins if names are duplicated. It
            // returns null when no company matches.
            for (int j = 0; j < _companies.Count;j++ )
            {
                // The == comparison is ordinal and case-sensitive.
                if (((GPCompanyDB)_companies[j]).CompanyName == CompanyName)
                    return ((GPCompanyDB)_companies[j]).InterCompanyID;
            }

            return null;
        }

        /// <summary>
        /// Attempts to retrieve all of the companies in GP. 
        /// </summary>
        /// <param name="ODBCConnection">Valid Microsoft GP Connection</param>
        public static GPCompanyDatabases RetrieveAllCompanies(OdbcConnection ODBCConnection)
        {
            if (ODBCConnection == null)
                throw new ArgumentNullException("Call to GPCompanyDatabases.RetrieveAllCompanies encountered parameter ODBCConnection that had a null value. This parameter is mandatory");

            GPCompanyDatabases Companies = new GPCompanyDatabases();
            OdbcCommand odbcCommand = null;
            OdbcDataReader reader = null;
            // This records whether this method opened the connection. Only then is it closed
            // again, so a connection the caller opened stays open.
            bool ClosedWhenCalled = false;

            try
            {
                odbcCommand = new OdbcCommand(_command, ODBCConnection);

                if (ODBCConnection.State == ConnectionState.Closed)
                {
                    ClosedWhenCalled = true;
                    ODBCConnection.Open();
                }

                reader = odbcCommand.ExecuteReader();

                while (reader.Read())
                {
                    // INTERID is trimmed but CMPNYNAM is not, so GetInterIDFromName must be given
                    // the name exactly as the query returned it. Convert.ToInt16 throws on DBNull
                    // or on values outside -32768..32767, and that failure surfaces as the
                    // ApplicationException below.
                    GPCompanyDB TempCompany = new GPCompanyDB(reader["INTERID"].ToString().Trim(), Convert.ToInt16(reader["CMPANYID"]),
                                                          reader["CMPNYNAM"].ToString());
                    Companies.Add(TempCompany);
                }

                // The finally block repeats this close for the failure path. Its State check stops
                // a second Close after this one has already run.
                if (ClosedWhenCalled)
                    ODBCConnection.Close();
                    
                return Companies;
            }
            catch (Exception exp)
            {
                // Only the message is carried over. The inner exception type and stack trace are
                // lost, so callers cannot tell a connection failure from a bad row.
                throw new ApplicationException(string.Format("GPCompanyDatabases.RetrieveAllCompanies encountered the following exception: {0}", exp.Message));
            }
            finally
            {
                //--- Clean it up. This function allows the passed in Connection to remain
                //--- open after its comppletion. Such as having the user set the connection
                //--- to remain open via a prior call to connect/open the connection.
                if (reader != null)
                {
                    reader.Dispose();
                    reader = null;
                }

                if (odbcCommand != null)
                {
                    odbcCommand.Dispose();
                    odbcCommand = null;
                }

                //--- If the connection was passed in as opened then we will leave it that way. If not then we clean house ourself.
                if (ODBCConnection != null)
                {
                    //--- Only close if we opened the connection that was passed in and the connection is still open.
                    if (ClosedWhenCalled && ODBCConnection.State == ConnectionState.Open)
                        ODBCConnection.Close();
                }
            }
        }

        #endregion



        #region properties
        /// <summary>
        /// Returns the number of companies. This property is read only
        /// </summary>
        public int Count
        {
            get
            {
                if (_companies == null)
                    return 0;
                else
                    return _companies.Count;
            }
        }

        /// <summary>
        /// The indexer property for the class
        /// </summary>
        public GPCompanyDB this[int i]
        {
            get
            {
                if (_companies == null)
                    return null;

                // The valid indexes are 0 to Count - 1.
                if (i < 0 || i > _companies.Count - 1)
                    throw new ArgumentOutOfRangeException("The indexer is outside the range of companies");

                return (GPCompanyDB)_companies[i];
            }
            set
            {
                if (i < 0 || i > _companies.Count - 1)
                    throw new ArgumentOutOfRangeException("The indexer is outside the range of companies");

                _companies[i] = value;
            }
        }

        #endregion
    }


    /// <summary>
    ///  Class representing an Individual GP Company
    /// </summary>
    public class GPCompanyDB
    {
        #region member values
        public string InterCompanyID = null;
        public int CompanyID;
        public string CompanyName = null;
        #endregion

        #region Constructors
        public GPCompanyDB(string InterCompanyID, int CompanyID, string CompanyName)
        {
            this.InterCompanyID = InterCompanyID;
            this.CompanyName = CompanyName;
            this.CompanyID = CompanyID;
        }
        #endregion
    }
}
