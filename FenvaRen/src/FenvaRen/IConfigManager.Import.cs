namespace FenvaRen
{
    /// <summary>
    /// The member of IConfigManager that takes ImportSettingsResults.
    /// </summary>
    public partial interface IConfigManager
    {
        /// <summary>
        /// Imports the settings of a prior version named by InitVersions into the store of Scope.
        /// </summary>
        void ImportVersion(string strVersion, out ImportSettingsResults results);
    }
}
