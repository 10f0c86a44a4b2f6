// Stand-in for WMI (System.Management), which Mono does not implement: only the members that
// CalneVik's HardwareInfo calls. A WQL query is answered with the instances of the class named
// after FROM, read from a plain-text repository whose path is in the WMI_REPOSITORY environment
// variable: one "[ClassName]" section per instance, then "Name=Value" lines. A property that the
// repository lacks is null, as WMI gives it. sample-repository.txt beside this file is an example.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public enum ImpersonationLevel
    {
        Default = 0,
        Anonymous = 1,
        Identify = 2,
        Impersonate = 3,
        Delegate = 4,
    }

    public class ConnectionOptions
    {
        public ImpersonationLevel Impersonation { get; set; }
    }

    public class ManagementScope
    {
        public ManagementScope(string path, ConnectionOptions options)
        {
        }

        /// <summary>
        /// The repository file is the only namespace here, so there is nothing to connect to.
        /// </summary>
        public void Connect()
        {
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; private set; }
    }

    public class ManagementObjectSearcher
    {
        private readonly ObjectQuery m_query;

        public ManagementObjectSearcher(string queryString) : this(new ManagementScope(@"\\.\root\CIMV2", null), new ObjectQuery(queryString)) { }

        public ManagementObjectSearcher(string scope, string queryString) : this(new ManagementScope(scope, null), new ObjectQuery(queryString)) { }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            m_query = query;
        }

        public ManagementObjectCollection Get()
        {
            // Only the class name after FROM is used, and WHERE conditions and property lists are
            // ignored, so every instance of that class is returned; System.Management filters by
            // WHERE.
            Match m = Regex.Match(m_query.QueryString, @"\bfrom\s+(\w+)", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new ArgumentException("Invalid query: " + m_query.QueryString);
            List<ManagementObject> found = new List<ManagementObject>();
            foreach (ManagementObject instance in ReadRepository())
            {
                if (string.Equals(instance.ClassName, m.Groups[1].Value, StringComparison.OrdinalIgnoreCase))
                    found.Add(instance);
            }
            return new ManagementObjectCollection(found);
        }

        private static List<ManagementObject> ReadRepository()
        {
            List<ManagementObject> instances = new List<ManagementObject>();
            string file = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return instances;
            ManagementObject current = null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = new ManagementObject(line.Substring(1, line.Length - 2).Trim());
                    instances.Add(current);
                }
                else if (current != null && eq > 0)
                {
                    current.Properties.Set(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
                }
            }
            return instances;
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> m_items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            m_items = items;
        }

        public int Count
        {
            get { return m_items.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        internal ManagementObject(string className)
        {
            ClassName = className;
            Properties = new PropertyDataCollection();
        }

        internal string ClassName { get; private set; }

        public PropertyDataCollection Properties { get; private set; }

        public object this[string propertyName]
        {
            // Values are always the repository's strings here, so a cast to the numeric types WMI
            // returns, such as UInt64, throws InvalidCastException.
            get { return Properties[propertyName].Value; }
        }

        public object GetPropertyValue(string propertyName)
        {
            return this[propertyName];
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal void Set(string name, string value)
        {
            m_values[name] = value;
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                string value;
                // Any name, even one the class lacks, gives a null Value here; System.Management
                // throws ManagementException for a property the class does not define.
                return new PropertyData(m_values.TryGetValue(propertyName, out value) ? value : null);
            }
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
