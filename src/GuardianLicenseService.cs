/*
 * Reads and writes a plain-text key file under the user's local application data folder. It also
 * derives a machine identifier from the machine name plus processor and baseboard values read over
 * WMI. File errors are swallowed: saving then does nothing and reading returns "".
 */
using System;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace AtlasGuardian
{
    // Stores the ATLAS licence key on this PC; validity is decided by the licence server only.
    public static class GuardianLicenseService
    {
        /// <summary>
        /// Filled on the first MachineId call and reused afterwards.
        /// </summary>
        static string _machineId;

        public static string AtlasKeyPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ATLAS", "atlas.key"); }
        }

        public static void SaveAtlasKey(string key)
        {
            try {
                Directory.CreateDirectory(Path.GetDirectoryName(AtlasKeyPath));
                File.WriteAllText(AtlasKeyPath, key ?? "");
            } catch { }
        }

        public static string GetAtlasKey()
        {
            // Trim drops surrounding whitespace and line breaks that an edited file may carry.
            try { if (File.Exists(AtlasKeyPath)) return File.ReadAllText(AtlasKeyPath).Trim(); } catch { }
            return "";
        }

        public static string MachineId()
        {
            if (_machineId != null) return _machineId;
            string raw = Environment.MachineName;
            // The parts are joined as name|processor|serial; a WMI value that cannot be read
            // leaves its segment empty, and the hash is still computed.
            raw += "|" + WmiValue("Win32_Processor", "ProcessorId") + "|" + WmiValue("Win32_BaseBoard", "SerialNumber");
            using (var sha = SHA256.Create()) {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(raw));
                // SHA-256 yields 32 bytes, which is 64 uppercase hex digits once the dashes are
                // removed; only the first 32 digits are kept.
                _machineId = BitConverter.ToString(hash).Replace("-", "").Substring(0, 32);
            }
            return _machineId;
        }

        static string WmiValue(string wmiClass, string prop)
        {
            try {
                // Returns the first instance's non-null value, trimmed; no match or any error
                // gives "".
                using (var searcher = new ManagementObjectSearcher("SELECT " + prop + " FROM " + wmiClass))
                    foreach (ManagementObject mo in searcher.Get())
                        if (mo[prop] != null) return mo[prop].ToString().Trim();
            } catch { }
            return "";
        }
    }
}
