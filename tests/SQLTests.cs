/*
 * Unit tests for the SQL helpers: splitting scripts into batches at GO lines, building ODBC and
 * SQL connection strings, reporting connection failures, and formatting SMO column types. Test
 * parallelization is off for the whole assembly, so these tests run one at a time.
 */
using System;
using System.Data.Odbc;
using OBDAVIO.SQL;
using OBDAVIO.SQL.GP;
using OBDAVIO.SQL.SMO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OBDAVIO.Tests
{
    public class SQLTests
    {
        /// <summary>
        /// A server that refuses connections at once
        /// </summary>
        internal const string NoServer = "Data Source=localhost,1; User=sa; Password=none; Connect Timeout=5";

        [Fact]
        public void SplitByGOSplitsAtLinesHoldingOnlyGO()
        {
            // Only lines whose trimmed text is GO in any case split, whether lines end in \r\n or
            // \n. "-- GO" and "GOTO" stay inside a batch. Batches are trimmed, and the empty batch
            // between the two GO lines is dropped, so this script gives three batches.
            string[] Batches = obdavioSQLProcedure.SplitByGO("create table A (ID int)\r\nGO\r\n  go  \nselect 1 -- GO\nGOTO Done\nselect CATEGORY from B\ngo\nprint 'last'");

            Assert.Equal(new[] { "create table A (ID int)", "select 1 -- GO\nGOTO Done\nselect CATEGORY from B", "print 'last'" }, Batches);
            // An empty script, or one with only blank and GO lines, gives null rather than an
            // empty array.
            Assert.Null(obdavioSQLProcedure.SplitByGO(""));
            Assert.Null(obdavioSQLProcedure.SplitByGO(" \r\nGO\r\n\t\n"));
        }

        [Fact]
        public void ODBCConnectionStringNeedsDataSourceUserAndDatabase()
        {
            // A null password becomes an empty PWD. An empty data source throws ArgumentException,
            // and a null database throws ArgumentNullException.
            Assert.Equal("dsn=GP;UID=sa;PWD=;DataBase=TWO", obdavioODBCConnection.GetConnectionString("GP", "sa", null, "TWO"));
            Assert.Throws<ArgumentException>(() => obdavioODBCConnection.GetConnectionString("", "sa", "pw", "TWO"));
            Assert.Throws<ArgumentNullException>(() => obdavioODBCConnection.GetConnectionString("GP", "sa", "pw", null));
        }

        [Fact]
        public void SQLConnectionStringLeavesOutBlankPasswordAndCatalog()
        {
            // A whitespace password and an empty catalog are left out entirely.
            Assert.Equal("Data Source=GPSQL; User=sa", obdavioSQLConnection.CreateConnectionString("GPSQL", "sa", " ", ""));
            Assert.Equal("Data Source=GPSQL; User=sa; Password=pw; Initial Catalog=TWO", obdavioSQLConnection.CreateConnectionString("GPSQL", "sa", "pw", "TWO"));
            // For an unreachable server, TestConnection returns a non-empty text instead of
            // throwing.
            Assert.NotEqual("", obdavioSQLConnection.TestConnection(NoServer));
        }

        [Fact]
        public void GPCompaniesThroughODBCReportTheConnectionError()
        {
            // The ODBC failure is wrapped in an ApplicationException whose message begins with the
            // method name.
            ApplicationException Error = Assert.Throws<ApplicationException>(() => GPCompanyDatabases.RetrieveAllCompanies(new OdbcConnection("DSN=OBDAVIONoSuchSource")));

            Assert.StartsWith("GPCompanyDatabases.RetrieveAllCompanies encountered the following exception", Error.Message);
        }

        [Fact]
        public void ColumnInfoFormatsItsType()
        {
            // char is reported as varchar. FormattedType adds the length for character types and
            // precision and scale for numeric, and is empty for text. A bit column is rejected
            // with NotSupportedException, even against NoServer.
            Assert.Equal("varchar", new obdavioSQLSMOColumnInfo("ITEMNMBR", "char", 0, 0, 31).Type);
            Assert.Equal("varchar(31)", new obdavioSQLSMOColumnInfo("ITEMNMBR", "char", 0, 0, 31).FormattedType);
            Assert.Equal("numeric(19,5)", new obdavioSQLSMOColumnInfo("UNITPRCE", "numeric", 19, 5, 0).FormattedType);
            Assert.Equal("", new obdavioSQLSMOColumnInfo("NOTE", "text", 0, 0, 0).FormattedType);
            Assert.Throws<NotSupportedException>(() => new obdavioSQLSMOColumnInfo("FLAG", "bit", 0, 0, 0).CreateColumnOnTable(NoServer, "TWO", "IV00101"));
        }
    }
}
