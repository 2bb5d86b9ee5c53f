namespace FenvaRen
{
    /// <summary>
    /// The members of ProcessUtils that use the configuration store (ConfigHelpers and
    /// RoboXMLConfig).
    /// </summary>
    public static partial class ProcessUtils
    {
        /// <summary>
        /// The machine and the current user's data folders, each ending with a separator.
        /// </summary>
        public static void GetConfigPaths(out string strSystem, out string strUser)
        {
            ConfigHelpers.GetConfigPaths(out strSystem, out strUser);
        }

        /// <summary>
        /// Whether this process can write the machine configuration.
        /// </summary>
        public static bool canWriteToAdminConfig()
        {
            return new RoboConfigManager<RoboXMLConfig>(ConfigScope.admin).Scope == ConfigScope.admin;
        }
    }
}
