/*
 * Lists the names of the SQL Server logins that use SQL authentication on the server the
 * connection string points to. Windows logins and Windows groups are left out, and so are names
 * that start with ##.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Collections;


namespace OBDAVIO.SQL
{
    public class obdavioSQLLogin
    {
        /// <summary>
        /// Returns all of the SQL Login for the specified ConnectionString
        /// </summary>
        /// <param name="ConnectionString">Connection String to the SQL Server that will be retrieved</param>
        /// <returns></returns>
        public static string[] GetSQLAuthenticatedLogins(string ConnectionString)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                // The isnt flags drop Windows users and groups. Underscore and percent are the
                // only wildcards in LIKE, so '##%' excludes every name that begins with two #
                // characters.
                using (SqlCommand cmd = new SqlCommand("select loginname as [SQL Authenticated Login] from sys.syslogins where isntname=0 and isntgroup=0 and isntuser=0 and loginname not like '##%'"))
                {
                    cmd.Connection = conn;
                    DataTable dt = new DataTable();
                    using (dt)
                    {
                        using (SqlDataAdapter a = new SqlDataAdapter(cmd))
                        {
                            // The adapter opens the closed connection and closes it again after
                            // the fill, so no explicit Open is needed.
                            a.Fill(dt);
                            // A server with no matching logins gives null rather than an empty
                            // array.
                            if (dt == null || dt.Rows.Count == 0)
                                return null;

                            ArrayList aList = new ArrayList();
                            for (int z = 0; z < dt.Rows.Count; z++)
                            {
                                // The column is read by the alias given in the query, so the alias
                                // and this key must stay the same.
                                aList.Add(dt.Rows[z]["SQL Authenticated Login"].ToString());
                            }

                            // The untyped ArrayList is turned into a string array. With three
                            // logins the result is three names, in the order the query returned
                            // them.
                            return (string[])aList.ToArray(typeof(string));
                        }
                    }
                }
            }
        }
    }
}
