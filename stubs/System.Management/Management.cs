// Stand-in for WMI (System.Management), used where WMI is missing (off Windows).
// It serves the class Win32_Processor alone, with one instance whose ProcessorId is read from this machine's processor.
using System.Collections.Generic;
using System.IO;
using System.Runtime.Intrinsics.X86;

namespace System.Management
{
    public class ManagementClass
    {
        private string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            if (path != "Win32_Processor")
            {
                throw new NotSupportedException("This stand-in for WMI serves Win32_Processor only, not " + path + ".");
            }
            ManagementObject mo = new ManagementObject();
            mo.Properties["ProcessorId"] = new PropertyData(ProcessorId());
            return new ManagementObjectCollection(mo);
        }

        private static string ProcessorId()
        {
            if (X86Base.IsSupported)
            {
                (int eax, int ebx, int ecx, int edx) = X86Base.CpuId(1, 0);
                return edx.ToString("X8") + eax.ToString("X8");
            }
            // Arm: the main ID register (MIDR), whose architecture field (bits 16-19) reads 0xF.
            long midr = (Field("CPU implementer") << 24) | (Field("CPU variant") << 20) | (0xFL << 16)
                | (Field("CPU part") << 4) | Field("CPU revision");
            return midr.ToString("X16");
        }

        private static long Field(string name)
        {
            foreach (string line in File.ReadLines("/proc/cpuinfo"))
            {
                string[] parts = line.Split(':');
                if (parts[0].Trim() == name)
                {
                    string value = parts[1].Trim();
                    return Convert.ToInt64(value, value.StartsWith("0x") ? 16 : 10);
                }
            }
            throw new PlatformNotSupportedException("The processor's " + name + " cannot be read.");
        }
    }

    public class ManagementObjectCollection
    {
        private ManagementObject[] items;

        internal ManagementObjectCollection(params ManagementObject[] items)
        {
            this.items = items;
        }

        public IEnumerator<ManagementObject> GetEnumerator()
        {
            return ((IEnumerable<ManagementObject>)items).GetEnumerator();
        }
    }

    public class ManagementObject
    {
        /// <summary>
        /// Unlike System.Management, where Properties is a read-only PropertyDataCollection and an
        /// unknown name throws ManagementException, this stub uses a plain dictionary: entries can
        /// be added or replaced, and an unknown name throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, PropertyData> Properties { get; } = new Dictionary<string, PropertyData>();
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
