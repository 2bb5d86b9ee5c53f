namespace FenvaRen
{
    /// <summary>
    /// Licence questions of the server console, answered through ProcessUtils from
    /// RoboLicenseInternals.
    /// </summary>
    public static class LicenseUtils
    {
        /// <summary>
        /// Product 1 is this product; its licence counts when it is activated in any way.
        /// </summary>
        public static bool IsLicensed(int nProduct)
        {
            return nProduct == 1 && new RoboLicenseInternals().ActivationType != RoboLicenseInternals.RoboActivationType.None;
        }

        /// <summary>
        /// 1 with an Enterprise licence, -1 with an evaluation licence, 0 otherwise.
        /// </summary>
        public static int IsEnterpriseOrEval()
        {
            return ProcessUtils.IsEnterpriseOrEval();
        }
    }
}
