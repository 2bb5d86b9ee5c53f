// Stand-in for Windows' service database: one file per installed service, Services\NAME.txt under the
// install folder, holding "Key=Value" lines (Account, StartMode, State, Started; the native advapi32
// stand-in adds Description and FailureActions). No file, no service.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace ServiceManager
{
    public static class ServiceRecords
    {
        /// <summary>Services under the install folder, found as the programs find it (ConfigHelpers.GetInstallDir).</summary>
        public static string Folder
        {
            get
            {
                string installDir = null;
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Robo-FTP Server 3.5", false))
                    if (key != null)
                        installDir = key.GetValue("InstallDir") as string;
                if (installDir == null)
                    installDir = Path.Combine(Path.GetTempPath(), "Robo-FTP Server 3.5");
                return Path.Combine(installDir.TrimEnd('\\', '/'), "Services");
            }
        }

        static string FileOf(string service)
        {
            return Path.Combine(Folder, service + ".txt");
        }

        public static bool Installed(string service)
        {
            return File.Exists(FileOf(service));
        }

        /// <summary>The service's values, or null when it is not installed.</summary>
        public static Dictionary<string, string> Read(string service)
        {
            if (!Installed(service))
                return null;
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in File.ReadAllLines(FileOf(service)))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    values[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
            return values;
        }

        static void Write(string service, Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Folder);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in values)
                lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(FileOf(service), lines.ToArray());
        }

        /// <summary>Creates the service (stopped) or changes the account and start mode of an installed one.</summary>
        public static void Install(string service, string account, string startMode)
        {
            Dictionary<string, string> values = Read(service) ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "State", "Stopped" } };
            values["Account"] = account;
            values["StartMode"] = startMode;
            Write(service, values);
        }

        public static void Remove(string service)
        {
            if (!Installed(service))
                throw new InvalidOperationException("The specified service does not exist as an installed service: " + service);
            File.Delete(FileOf(service));
        }

        /// <summary>Sets one value of an installed service.</summary>
        public static void Set(string service, string key, string value)
        {
            Dictionary<string, string> values = Read(service);
            if (values == null)
                throw new InvalidOperationException("Service " + service + " was not found on computer '.'.");
            values[key] = value;
            Write(service, values);
        }
    }
}
