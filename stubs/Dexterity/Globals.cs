// Stand-in for Dexterity's globals (Microsoft.Dexterity.Applications.Dynamics.Globals), part of Microsoft Dynamics GP
// and not to be had here: GP sets them for the user logged in; the host program sets them here.
namespace Microsoft.Dexterity.Applications.Dynamics
{
    public static class Globals
    {
        public static GlobalString IntercompanyId = new GlobalString();
        public static GlobalString SqlDataSourceName = new GlobalString();
        public static GlobalString UserId = new GlobalString();
        public static GlobalString SqlPassword = new GlobalString();
    }

    /// <summary>
    /// A string global of Dynamics GP
    /// </summary>
    public class GlobalString
    {
        public string Value { get; set; }
    }
}
