// Stand-in for the AD object picker library (Tulpep.ActiveDirectoryObjectPicker): the kinds of
// directory object the picker may offer. Same names and bits as FenvaRen.DirectoryObjectPicker.
using System;

namespace Tulpep.ActiveDirectoryObjectPicker
{
    [Flags]
    public enum ObjectTypes
    {
        None = 0x0,
        Users = 0x1,
        Groups = 0x2,
        Computers = 0x4,
        Contacts = 0x8,
        BuiltInGroups = 0x10,
        WellKnownPrincipals = 0x20,
        All = 0x3F
    }

    /// <summary>
    /// Where the picker may look for objects.
    /// </summary>
    [Flags]
    public enum Locations
    {
        None = 0x0,
        LocalComputer = 0x1,
        JoinedDomain = 0x2,
        EnterpriseDomain = 0x4,
        GlobalCatalog = 0x8,
        ExternalDomain = 0x10,
        Workgroup = 0x20,
        UserEntered = 0x40,
        All = 0x7F
    }
}
