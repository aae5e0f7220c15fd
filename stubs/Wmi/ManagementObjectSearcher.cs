// Stand-in for the host's WMI (System.Management), which Mono does not implement. It answers the
// one query the add-in makes, the serial numbers of the physical disks, from what this machine's
// kernel reports under /sys/block.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    /// <summary>
    /// A property that was not set gives null in this stub, unlike WMI, which throws a
    /// ManagementException.
    /// </summary>
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public ManagementObject(string name, object value)
        {
            properties[name] = value;
        }

        public object this[string propertyName]
        {
            get { return properties.ContainsKey(propertyName) ? properties[propertyName] : null; }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        public ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            // Only queries naming Win32_PhysicalMedia are answered, with SerialNumber alone set;
            // real WMI runs any WQL query.
            if (queryString.IndexOf("Win32_PhysicalMedia", StringComparison.OrdinalIgnoreCase) < 0)
                throw new NotSupportedException(queryString);

            var disks = new List<ManagementObject>();
            if (Directory.Exists("/sys/block"))
            {
                foreach (string device in Directory.GetDirectories("/sys/block"))
                {
                    foreach (string file in new[] { Path.Combine(device, "device", "serial"), Path.Combine(device, "serial") })
                    {
                        if (File.Exists(file))
                        {
                            disks.Add(new ManagementObject("SerialNumber", File.ReadAllText(file).Trim()));
                            break;
                        }
                    }
                }
            }
            return new ManagementObjectCollection(disks);
        }
    }
}
