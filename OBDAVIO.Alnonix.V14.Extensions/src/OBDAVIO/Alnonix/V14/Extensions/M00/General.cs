/*
 * Reports the version of the assembly that contains this class, as text.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using Microsoft.Dynamics.GP.eConnect;

namespace OBDAVIO.Alnonix.V14.Extensions.M00
{
    public class General
    {
        public string GP_GetVersionNo()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
