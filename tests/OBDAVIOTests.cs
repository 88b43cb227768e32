/*
 * Checks that the GP login helpers, the SalesDocument constructor and SMO company retrieval fail
 * with the expected exceptions when there is no registered GP connection or no reachable server.
 */
using System;
using System.Data.SqlClient;
using OBDAVIO.MGP14.Objects;
using OBDAVIO.MGP18.Objects;
using OBDAVIO.SQL;
using OBDAVIO.SQL.ODBC;
using Xunit;

namespace OBDAVIO.Tests
{
    public class OBDAVIOTests
    {
        [Fact]
        public void GPLoginFailsWithoutRegisteredGPConnection()
        {
            // The parameterless ODBC path and the path with explicit server, user, password and
            // database must both raise this same message.
            ApplicationException Error = Assert.Throws<ApplicationException>(() => Dynamics10ODBC.GetDynamics10Connection());

            Assert.Equal("The Dynamics GP Login failed", Error.Message);

            Error = Assert.Throws<ApplicationException>(() => obdavioSQLMGPConnection.GetDynamics10SqlConn("GPSERVER", "sa", "password", "TWO"));
            Assert.Equal("The Dynamics GP Login failed", Error.Message);
        }

        [Fact]
        public void SalesDocumentReadsFromTheServer()
        {
            // The constructor itself reaches the server, so the SqlException comes from
            // construction.
            Assert.Throws<SqlException>(() => new SalesDocument(new SqlConnection(SQLTests.NoServer), 2, "ORDST0000001", "TWO", true));
        }

        [Fact]
        public void CompaniesThroughSMOReadFromTheServer()
        {
            Assert.Throws<SqlException>(() => obdavioCompany.RetrieveAllCompanies(SQLTests.NoServer));
        }
    }
}
