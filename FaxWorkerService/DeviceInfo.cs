using System;
using System.IO;
using Microsoft.Win32;

namespace FaxWorkerService
{
    /// <summary>
    /// Facts about this machine, read once at start-up. Manufacturer, model and Id come from the
    /// Windows registry or, elsewhere, from the Linux DMI and machine-id files; a value that
    /// cannot be read is empty (Id falls back to the machine name).
    /// </summary>
    public static class DeviceInfo
    {
        public static readonly string DeviceManufacturer = ReadMachineValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemManufacturer", "/sys/class/dmi/id/sys_vendor");
        public static readonly string DeviceModel = ReadMachineValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemProductName", "/sys/class/dmi/id/product_name");
        public static readonly string DeviceFamily = Environment.OSVersion.Platform.ToString();
        public static readonly string OSVer = Environment.OSVersion.Version.ToString();
        public static readonly string SystemVersion = Environment.Version.ToString();
        public static readonly string Id = ReadId();
        public static string AppVer => ZenbeRexWeb.AppVersion;

        private static string ReadId()
        {
            string id = ReadMachineValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", "/etc/machine-id");
            return id.Length > 0 ? id : Environment.MachineName;
        }

        private static string ReadMachineValue(string registryKey, string registryValue, string linuxFile)
        {
            try
            {
                if (OperatingSystem.IsWindows())
                {
                    return Registry.GetValue(registryKey, registryValue, "")?.ToString() ?? "";
                }
                if (File.Exists(linuxFile))
                {
                    return File.ReadAllText(linuxFile).Trim();
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
    }
}
