/*
 * Tests the installer's window and its static Installer helpers. These cover ODBC sources read
 * from the registry, the licence-terms step, failures when no SQL Server can be reached, module
 * dependencies, upgrade order and the key check. Installer and DataAccess keep their settings in
 * static fields, so each test sets the fields it relies on just before the calls that read them.
 */
using System;
using System.Collections;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using OBDAVIO.AlnonixInstaller.V10;
using OBDAVIO.SQL;
using Xunit;

namespace OBDAVIO.Tests
{
    /// <summary>
    /// The installer, its window under a display (xvfb-run)
    /// </summary>
    public class InstallerTests
    {
        /// <summary>
        /// Each value under this key names an ODBC data source, and its data is the driver name.
        /// The test adds one source with the SQL Server driver and one with the text driver.
        /// </summary>
        private const string DataSources = @"Software\ODBC\ODBC.INI\ODBC Data Sources";

        /// <summary>
        /// The title label names the step the window shows. Find searches nested controls too, and
        /// [0] throws if no such label exists.
        /// </summary>
        private static string Step(frmInstaller Window)
        {
            return Window.Controls.Find("lblTitle", true)[0].Text;
        }

        [Fact]
        public void WindowListsSQLDataSourcesAndShowsTermsUntilAccepted()
        {
            RegistryKey Sources = Registry.LocalMachine.CreateSubKey(DataSources);
            Sources.SetValue("OBDAVIO Test GP", "SQL Server");
            Sources.SetValue("OBDAVIO Test Text", "Text Driver");
            // The stored acceptance is removed first, so the window opens on the licence terms
            // whatever an earlier run left behind.
            DeleteTermsRead();
            try
            {
                using (frmInstaller Window = new frmInstaller())
                {
                    ComboBox DataSource = (ComboBox)Window.Controls.Find("cboDataSource", true)[0];
                    Assert.Contains("OBDAVIO Test GP", DataSource.Items.Cast<string>());
                    Assert.DoesNotContain("OBDAVIO Test Text", DataSource.Items.Cast<string>());
                    // The text-driver source is left out of both the combo box and GetODBCDrivers.
                    // Only the SQL Server source is listed.
                    Assert.Equal("Licence terms", Step(Window));
                }
                Assert.Contains("OBDAVIO Test GP", obdavioODBCConnection.GetODBCDrivers());
                Assert.DoesNotContain("OBDAVIO Test Text", obdavioODBCConnection.GetODBCDrivers());

                // Once acceptance is recorded, a new window skips the terms and opens at the SQL
                // Server connection step.
                Installer.UpdateTermsRead();
                using (frmInstaller Window = new frmInstaller())
                {
                    Assert.Equal("Connect to SQL Server", Step(Window));
                }
            }
            finally
            {
                // Passing false makes a missing value no error. The cleanup also runs after a
                // failed assertion.
                Sources.DeleteValue("OBDAVIO Test GP", false);
                Sources.DeleteValue("OBDAVIO Test Text", false);
                Sources.Close();
                DeleteTermsRead();
            }
        }

        private static void DeleteTermsRead()
        {
            using (RegistryKey Alnonix = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Trinity\Alnonix"))
            {
                // Flush writes the deletion to the registry before the test continues.
                Alnonix.DeleteValue("Terms", false);
                Alnonix.Flush();
            }
        }

        [Fact]
        public void JobsEndInTheODBCErrorWithoutASQLServer()
        {
            string Folder = Path.Combine(Path.GetTempPath(), "OBDAVIOInstallerTest");
            Directory.CreateDirectory(Path.Combine(Folder, "Modules"));
            // Each script holds one statement ended by a GO line.
            File.WriteAllText(Path.Combine(Folder, "Modules", "MajUpgrd.sql"), "drop procedure A\r\nGO\r\n");
            File.WriteAllText(Path.Combine(Folder, "Modules", "Uninstall.sql"), "drop table B\r\nGO\r\n");
            Installer.InstallStructurePath = Folder;
            Installer.InstallToCompany = "TWO";
            DataAccess.SystemDB = "DYNAMICS";

            // A data source name that does not exist makes TestODBC throw.
            Assert.Throws<OdbcException>(() => DataAccess.TestODBC("OBDAVIONoSuchSource", "password"));
            // Without a reachable source, the companies query gives null.
            Assert.Null(Installer.GetCompaniesWhereAlnonixInstalled());

            // The flag is static and may still be set from an earlier call, so it is cleared
            // first. This way the assertion shows that DropAllProcedures itself set it.
            Installer.ErrorEncountered = false;
            Installer.DropAllProcedures();
            Assert.True(Installer.ErrorEncountered);

            Assert.False(Installer.RemoveCompany());
            Directory.Delete(Folder, true);
        }

        [Fact]
        public void ModulesFollowTheirDependencies()
        {
            Installer.InternalInstallation = true;
            // Each entry is a module number and a name, followed by the module it depends on where
            // there is one. Here 50 depends on 42, and 42 depends on 16.
            Installer.SetModules(new[] { "16,SOP Import", "42,Import Price Lists,16", "50,Price Rules,42" });

            // Dependencies are followed from 50 to 42 to 16, nearest first. Dependants are
            // followed the other way, from 16 to 42 to 50. Module 16 depends on nothing, so it
            // gives null.
            Assert.Equal(new[] { 42, 16 }, Installer.CheckDependancies(50, null));
            Assert.Equal(new[] { 42, 50 }, Installer.DependantOn(16, null));
            Assert.Null(Installer.CheckDependancies(16, null));
            // An entry without a name is rejected.
            Assert.Throws<ApplicationException>(() => Installer.SetModules(new[] { "16" }));
        }

        [Fact]
        public void UpgradesRunInVersionOrderFromTheEarliestVersion()
        {
            // The versions are compared part by part as numbers. As plain strings, "10.0.10" would
            // sort before "10.0.2", and "9.1.0" would come last.
            Assert.Equal(new[] { "9.1.0", "10.0.2", "10.0.10" }, Installer.SortUpgradeVersions(new[] { "10.0.10", "9.1.0", "10.0.2" }));

            Installer.ExtendedInstalledVersion = 70500;
            // The same upgrade 8.0.0 is outside the path at 70500 and within it at 80000.
            Assert.False(Installer.IsWithinUpgradePath("8.0.0"));
            Installer.ExtendedInstalledVersion = 80000;
            Assert.True(Installer.IsWithinUpgradePath("8.0.0"));
        }

        [Fact]
        public void DecryptKeysRejectsAWrongKey()
        {
            Installer.RegistrationCompanyName = "Fabrikam, Inc.";
            Installer.RegistrationNumberOfUsers = 5;
            Installer.EncryptedRegistrationKeys = new[] { "AAAA9", "AAAA0", "AAAA0", "AAAA0", "AAAA0" };

            // With these registration details, the first key is reported as wrong.
            Assert.Equal(Installer.KeyError.Key1, Installer.DecryptKeys());
        }
    }
}
