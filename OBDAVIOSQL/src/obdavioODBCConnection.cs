namespace OBDAVIO.SQL
{
    public static class obdavioODBCConnection
    {

        /// <summary>
        /// Builds a GP connection string
        /// </summary>
        /// <param name="ODBCDataSource">The name of the ODBC datasource</param>
        /// <param name="UserID">The userid connecting to the database</param>
        /// <param name="Password">The password of the userid</param>
        /// <param name="Database">The default database that the user would like to make transactions with if 
        /// there is a database prefix not on the object accessed.</param>
        /// <returns>A string that contains a connection</returns>
        public static string GetConnectionString(string ODBCDataSource, string UserID, string Password, string Database)
        {

            // The data source, user and database must be non-empty. The password alone may be null
            // and becomes empty, so PWD= is still written.
            if (ODBCDataSource == null)
                throw new System.ArgumentNullException("Call to GetConnectionString null reference for ODBCDataSource: The datasource must be specified");

            if (ODBCDataSource.Length == 0)
                throw new System.ArgumentException("Call to GetConnectionString: Datasource has not been specified");

            if (UserID == null)
                throw new System.ArgumentNullException("Call to GetConnectionString null reference for UserID: The UserID must be specified");

            if (UserID.Length == 0)
               throw new System.ArgumentException("Call to GetConnectionString: The UserID must be specified");

            if (Database == null)
                throw new System.ArgumentNullException("Call to GetConnectionString null reference for Database: The initial Database must be specified");

            if (Database.Length == 0)
                throw new System.ArgumentException("Call to GetConnectionString: The initial database must be specified");

            //--- Some user ids are setup to only use the passwords during the login domain specificiation and not actually use the password after login is complete. "
            if (Password == null)
                 Password = "";

            // ("DSN1", "user1", "pw", "DB1") gives "dsn=DSN1;UID=user1;PWD=pw;DataBase=DB1".
            return string.Format("dsn={0};UID={1};PWD={2};DataBase={3}", ODBCDataSource, UserID, Password, Database);
        }

        /// <summary>
        /// Gets the list of ODBC drivers
        /// </summary>
        /// <returns>A string array of all the ODBC sources that are available on the current machine</returns>
        public static string[] GetODBCDrivers()
        {
            //--- Get the list of odbc sources
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\ODBC\ODBC.INI\ODBC Data Sources", false);

            // Null is returned when the key is missing, when it has no values or when no SQL
            // source is found, so the result is never an empty array.
            if (regKey == null)
                return null;

            if (regKey.ValueCount == 0)
            {
                regKey.Close();
                return null;
            }

            string[] regEntries = regKey.GetValueNames();
            System.Collections.ArrayList arrODBCSources = new System.Collections.ArrayList();

            //--- Loop through the registry entries for ODBC sources and save them if they have the SQL Server Driver"
            for (int i = 0; i < regKey.ValueCount; i++)
            {
                // Each value holds the source's driver name. Only sources whose driver name
                // contains "SQL", case-sensitive, are kept.
                if (regKey.GetValue(regEntries[i]).ToString().Contains("SQL"))
                {
                    arrODBCSources.Add(regEntries[i].ToString());
                }
            }
            regKey.Close();

            //--- If there are no items in the array then there are no ODBC sources available
            if (arrODBCSources.Count == 0)
                return null;
            else
                return (string[])arrODBCSources.ToArray(typeof(string));
        }

    }

}
