namespace FenvaRen
{
    /// <summary>
    /// Names of configuration values that more than one class reads or writes.
    /// </summary>
    public static class ConfigKeyNames
    {
        /// <summary>
        /// The default PGP key id is the value of the PGPKeys key itself (the unnamed value), as
        /// ManagePGPKeys writes it with Write("", keyId).
        /// </summary>
        public const string KEY_DEFAULT_GPG_KEYRING_ID = "";
    }
}
