// Stand-in for GP Connection (Microsoft.Dexterity.GPConnection), part of Microsoft Dynamics GP and not to be had here.
// Init takes GP Connection's registration name and key: that licence check stays in force, and no name and key is
// valid here, so Connect never logs in: it leaves the connection closed and sets ReturnCode to FailedLogin.
using System.Data.Common;

namespace Microsoft.Dexterity
{
    public class GPConnection
    {
        /// <summary>
        /// Results of a login through Connect
        /// </summary>
        public enum ReturnCodeFlags
        {
            SuccessfulLogin = 1,
            FailedLogin = 2,
            PasswordExpired = 4,
            ExceptionCaught = 8
        }

        /// <summary>
        /// The result of the last Connect, one of ReturnCodeFlags
        /// </summary>
        public int ReturnCode { get; private set; }

        public static void Startup()
        {
        }

        public static void Shutdown()
        {
        }

        /// <summary>
        /// Registers GP Connection with its registration name and key. No key is valid here.
        /// </summary>
        public void Init(string Name, string Key)
        {
        }

        /// <summary>
        /// Logs into GP's SQL Server through the data source. Init registered no key, so the login fails
        /// and the connection stays closed.
        /// </summary>
        public void Connect(DbConnection Connection, string DataSourceName, string UserID, string Password)
        {
            // Ignores all four arguments and never opens Connection, whereas GP Connection logs in
            // with them.
            ReturnCode = (int)ReturnCodeFlags.FailedLogin;
        }
    }
}
