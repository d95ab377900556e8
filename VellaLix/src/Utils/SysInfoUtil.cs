/*
 * Reads single properties of the BIOS, computer system and processor through WMI queries built
 * from a class name and a property name.
 */
using System;
using System.Management;

namespace VellaLix.Utils
{
    /// <summary>Machine facts read through WMI; empty where WMI cannot answer.</summary>
    public static class SysInfoUtil
    {
        public static string getSystemSerial() => Query("Win32_BIOS", "SerialNumber");

        public static string getManufacturer() => Query("Win32_ComputerSystem", "Manufacturer");

        public static string getModel() => Query("Win32_ComputerSystem", "Model");

        internal static string Query(string wmiClass, string property)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    // Only the first instance is read, for example the first processor on a
                    // machine with several; no instances, a null value or any exception all give
                    // an empty string.
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        return mo[property]?.ToString()?.Trim() ?? string.Empty;
                    }
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
    }
}
