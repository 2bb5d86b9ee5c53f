namespace FenvaRen
{
    /// <summary>
    /// Where configuration is read and written. Machine and User are the names the console uses
    /// for admin and user; Self stands for the manager's own scope, Configurable and original for
    /// a destination the user still chooses, UserConfigFile for a store opened from a user's file.
    /// </summary>
    public enum ConfigScope
    {
        admin = 0,
        user = 1,
        original = 2,
        UserConfigFile = 3,
        Self = 4,
        Configurable = 5,
        Machine = admin,
        User = user
    }
}
