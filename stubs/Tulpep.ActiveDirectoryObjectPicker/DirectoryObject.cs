// Stand-in for the AD object picker library (Tulpep.ActiveDirectoryObjectPicker): the object the
// picker returns.
namespace Tulpep.ActiveDirectoryObjectPicker
{
    public class DirectoryObject
    {
        public DirectoryObject(string name, string path, string schemaClassName, string upn)
        {
            Name = name;
            Path = path;
            SchemaClassName = schemaClassName;
            Upn = upn;
        }

        public string Name { get; private set; }
        /// <summary>
        /// ADsPath, e.g. "WinNT://MACHINE/name" or "LDAP://CN=...,DC=...".
        /// </summary>
        public string Path { get; private set; }
        public string SchemaClassName { get; private set; }
        /// <summary>
        /// User principal name ("name@domain"), "" when the object has none.
        /// </summary>
        public string Upn { get; private set; }
    }
}
