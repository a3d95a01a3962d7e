using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace LPRCommon.Utility.SystemTools
{
    /// <summary>
    /// Identifies this machine for licensing: Type1ID from the machine's name, processor count and
    /// operating system; Type2ID from its network adapters' physical addresses; MachineGUID is the
    /// operating system's own machine identifier (Windows MachineGuid, /etc/machine-id elsewhere).
    /// Each ID is a hash in groups of four hex digits, stable across runs on the same machine.
    /// </summary>
    public static class HardwareIDGenerator
    {
        public static string Type1ID()
        {
            return Hash(Environment.MachineName + "|" + Environment.ProcessorCount + "|" + Environment.OSVersion.Platform);
        }

        public static string Type2ID()
        {
            string macs = "";
            try
            {
                macs = string.Join("|", NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => n.GetPhysicalAddress().ToString())
                    .Where(a => a.Length > 0)
                    .OrderBy(a => a));
            }
            catch (NetworkInformationException)
            {
            }
            return Hash(macs);
        }

        public static string MachineGUID()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    object guid = key == null ? null : key.GetValue("MachineGuid");
                    if (guid != null)
                        return guid.ToString();
                }
            }
            foreach (string file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                if (File.Exists(file))
                    return File.ReadAllText(file).Trim();
            }
            return Type1ID();
        }

        private static string Hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                string hex = BitConverter.ToString(hash, 0, 12).Replace("-", "");
                return string.Join("-", Enumerable.Range(0, hex.Length / 4).Select(i => hex.Substring(i * 4, 4)));
            }
        }
    }
}
