// Stand-in for the Win32_Service query of System.Management (Mono throws NotImplementedException for
// WMI queries): "select PROPS from Win32_Service [where Name = 'X']" answered from the service records
// of ServiceManager.ServiceRecords (Name, StartName, StartMode, State).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ServiceManager;

namespace System.Management
{
    /// <summary>
    /// Answers WMI-style select queries on Win32_Service from the per-service record files under
    /// ServiceRecords.Folder. Get parses the query with a regex, keeps the listed columns (or all
    /// four for *), filters on one optional case-insensitive where equality, and wraps each match
    /// as a ManagementObject; a missing State reads as Stopped.
    /// </summary>
    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; private set; }
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string query) : base(query) { }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                if (!properties.TryGetValue(propertyName, out value))
                    throw new ArgumentException("Not found: " + propertyName);
                return value;
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex Select = new Regex(@"^\s*select\s+(?<props>.+?)\s+from\s+(?<cls>\w+)(\s+where\s+(?<key>\w+)\s*=\s*'(?<value>(?:[^'\\]|\\.)*)')?\s*$", RegexOptions.IgnoreCase);
        private static readonly string[] ServiceProperties = { "Name", "StartName", "StartMode", "State" };
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ObjectQuery query)
        {
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            Match m = Select.Match(query.QueryString);
            // Any class other than Win32_Service is rejected here with ArgumentException, where
            // System.Management queries any WMI class and reports a bad query as
            // ManagementException.
            if (!m.Success || !string.Equals(m.Groups["cls"].Value, "Win32_Service", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Invalid query: " + query.QueryString);
            List<string> selected = new List<string>();
            foreach (string prop in m.Groups["props"].Value.Split(','))
            {
                string name = Array.Find(ServiceProperties, p => string.Equals(p, prop.Trim(), StringComparison.OrdinalIgnoreCase));
                if (prop.Trim() == "*")
                    selected.AddRange(ServiceProperties);
                else if (name == null)
                    throw new ArgumentException("Invalid query: " + query.QueryString);
                else
                    selected.Add(name);
            }
            string where = m.Groups["key"].Success ? Array.Find(ServiceProperties, p => string.Equals(p, m.Groups["key"].Value, StringComparison.OrdinalIgnoreCase)) : null;
            if (m.Groups["key"].Success && where == null)
                throw new ArgumentException("Invalid query: " + query.QueryString);
            string wanted = Regex.Replace(m.Groups["value"].Value, @"\\(.)", "$1");

            List<ManagementObject> found = new List<ManagementObject>();
            if (Directory.Exists(ServiceRecords.Folder))
            {
                foreach (string file in Directory.GetFiles(ServiceRecords.Folder, "*.txt"))
                {
                    string service = Path.GetFileNameWithoutExtension(file);
                    Dictionary<string, string> record = ServiceRecords.Read(service);
                    Dictionary<string, object> all = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    all["Name"] = service;
                    all["StartName"] = record.ContainsKey("Account") ? record["Account"] : null;
                    all["StartMode"] = record.ContainsKey("StartMode") ? record["StartMode"] : null;
                    all["State"] = record.ContainsKey("State") ? record["State"] : "Stopped";
                    if (where != null && !string.Equals((string)all[where], wanted, StringComparison.OrdinalIgnoreCase))
                        continue;
                    Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    foreach (string name in selected)
                        properties[name] = all[name];
                    found.Add(new ManagementObject(properties));
                }
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose()
        {
        }
    }
}
