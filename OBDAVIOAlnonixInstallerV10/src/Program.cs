/*
 * Starts the installer: Main reads the first command-line switch, runs frmInstaller, and logs and
 * shows any exception that escapes it. AlnonixModule parses one module entry from configuration
 * into an id, a name and optional dependency ids.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.Odbc;
using System.Data.Sql;
using System.Data.SqlClient;

namespace OBDAVIO.AlnonixInstaller.V10
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(params string[] Switches)
        {
            if (Switches != null && Switches.Length > 0 )
            {
                // Only /i or /I sets InternalInstallation true; any other first switch sets it
                // false, and no switches leave it unchanged.
                if (Switches[0] == "/i" | Switches[0] == "/I")
                {
                    Installer.InternalInstallation = true;
                }
                else
                {
                    Installer.InternalInstallation = false;
                }
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                Application.Run(new frmInstaller());
            }
            catch (Exception es)
            {
                // The inner exception's message is added only when present and non-empty; the same
                // text goes to the event log and to a message box.
                Installer.WriteEventLogError(String.Format("Unhandled exception encountered: {0}{1} Inner Exception:{2}{1} Stack: {3}", es.Message, Environment.NewLine, ((es.InnerException == null || es.InnerException.Message.Length == 0) ? "" : es.InnerException.Message), es.StackTrace));
                MessageBox.Show(String.Format("Unhandled exception encountered: {0}{1} Inner Exception:{2}{1} Stack: {3}", es.Message, Environment.NewLine, ((es.InnerException == null || es.InnerException.Message.Length == 0) ? "" : es.InnerException.Message), es.StackTrace), "Unhandled Exception", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }


    /// <summary>
    /// ALNONIX Module
    /// </summary>
    class AlnonixModule
    {
        internal Int32 ModuleID;
        internal string ModuleName;
        internal Int32[] Dependancies;
        internal bool InitiallyOn;
        internal bool FinallyOn;
        internal bool Registered;
        internal bool EverInstalled;

        /// <summary>
        /// Parses id,name followed by optional dependency ids, so 4,Reports,1,2 gives ModuleID 4,
        /// ModuleName Reports and Dependancies 1 and 2. Fewer than two parts throws, and
        /// non-numeric or out-of-Int16-range ids make Convert.ToInt16 throw. With exactly two parts
        /// Dependancies is null.
        /// </summary>
        internal AlnonixModule(string ModuleFromConfig)
        {
            string[] Parts = ModuleFromConfig.Split(',');
            if (Parts.Length < 2)
            {
                throw new ApplicationException(String.Format("app.config has incorrect module specification: {0}", ModuleFromConfig));
            }
            ModuleID = Convert.ToInt16(Parts[0]);
            ModuleName = Parts[1];
            if (Parts.Length > 2)
            {
                Dependancies = new Int32[Parts.Length - 2];
                for (int i = 2; i < Parts.Length; i++)
                {
                    Dependancies[i - 2] = Convert.ToInt16(Parts[i]);
                }
            }
            else
            {
                Dependancies = null;
            }

        }

    }
}
