// Stand-in for the Windows Script Host shell object (IWshRuntimeLibrary), which cannot be had.
// Here CreateShortcut gives a shortcut whose Save writes its fields to the named file as text.
using System.IO;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }
    }

    public class WshShortcut
    {
        public WshShortcut(string fullName) { FullName = fullName; }

        public string FullName { get; private set; }
        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string Description { get; set; }
        public string IconLocation { get; set; }

        public void Save()
        {
            File.WriteAllLines(FullName, new string[] {
                "TargetPath=" + TargetPath, "Arguments=" + Arguments, "WorkingDirectory=" + WorkingDirectory,
                "Description=" + Description, "IconLocation=" + IconLocation });
        }
    }
}
