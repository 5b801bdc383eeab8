/*
 * Each static property asks WMI for one property of one class through Query, running a new query
 * every time it is read, with nothing cached. Query walks every instance of the class. When there
 * are several instances, such as disk drives or memory modules, the result comes from the last
 * instance with a non-null value: two memory modules give the second one's capacity.
 */
using System;
using System.Management;

namespace VelteTro.Handler
{
    /// <summary>
    /// Hardware and OS details asked of WMI. Each is "" when WMI cannot answer (as under Mono).
    /// </summary>
    public class WmiHandler
    {
        public static string BiosSMBIOSBIOSVersion { get { return Query("Win32_BIOS", "SMBIOSBIOSVersion"); } }
        public static string BiosSerialNumber { get { return Query("Win32_BIOS", "SerialNumber"); } }
        public static string CDROMDriveName { get { return Query("Win32_CDROMDrive", "Name"); } }
        public static string CDROMDriveCaption { get { return Query("Win32_CDROMDrive", "Caption"); } }
        public static string ComputerSystemModel { get { return Query("Win32_ComputerSystem", "Model"); } }
        /// <summary>
        /// Values come back as text through ToString; TotalPhysicalMemory, for example, is a
        /// decimal count of bytes.
        /// </summary>
        public static string ComputerSystemTotalPhysicalMemory { get { return Query("Win32_ComputerSystem", "TotalPhysicalMemory"); } }
        public static string ComputerSystemProductIdentifyingNumber { get { return Query("Win32_ComputerSystemProduct", "IdentifyingNumber"); } }
        public static string ComputerSystemProductName { get { return Query("Win32_ComputerSystemProduct", "Name"); } }
        public static string ComputerSystemProductUUID { get { return Query("Win32_ComputerSystemProduct", "UUID"); } }
        public static string DiskDriveCaption { get { return Query("Win32_DiskDrive", "Caption"); } }
        public static string DiskDriveModel { get { return Query("Win32_DiskDrive", "Model"); } }
        public static string DiskDriveSize { get { return Query("Win32_DiskDrive", "Size"); } }
        public static string OperatingSystemCaption { get { return Query("Win32_OperatingSystem", "Caption"); } }
        public static string PhysicalMemoryCapacity { get { return Query("Win32_PhysicalMemory", "Capacity"); } }
        public static string PhysicalMemoryDeviceLocator { get { return Query("Win32_PhysicalMemory", "DeviceLocator"); } }

        /// <summary>
        /// The value of the last instance that has one, as MachineInfoHandler reads its classes.
        /// </summary>
        private static string Query(string className, string propertyName)
        {
            try
            {
                string value = "";
                ManagementClass mc = new ManagementClass(className);
                // Each later non-null value overwrites the earlier one.
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    object v = mo.Properties[propertyName].Value;
                    // A null value keeps the previous instance's value; when no instance has one,
                    // "" is returned.
                    if (v != null)
                    {
                        value = v.ToString();
                    }
                }
                return value;
            }
            catch
            {
                // Any failure, including an unknown class or property or no reachable WMI service,
                // gives "".
                return "";
            }
        }
    }
}
