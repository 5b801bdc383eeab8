/*
 * Reads and writes string values under two product keys in the current user's hive. Reads go
 * through GetValue, which opens the key read-only; writes create the key when it is missing. The
 * setters store progress, the processing flag and the status as digit strings.
 */
using System;
using Microsoft.Win32;
using VelteTro.Entity;

namespace VelteTro.Handler
{
    /// <summary>
    /// Values of the installed products under HKEY_CURRENT_USER\software\briveria.
    /// A missing key or value reads as "".
    /// </summary>
    public class RegistryHandler
    {
        /// <summary>
        /// A status is written as its integer text, "1" or "2".
        /// </summary>
        public enum STATUS { PARAMETER = 1, ACTIVATION_FAIL = 2 };

        private const string BRIVETIX_ARENA_KEY = "software\\briveria\\BRIVERIA Vibe";
        private const string VIBE_LITE_KEY = "software\\briveria\\BRIVERIA VIBE Lite";

        public static string GetBriveriaBrivetixArenaValue(string name)
        {
            return GetValue(BRIVETIX_ARENA_KEY, name);
        }

        public static void SetBriveriaBrivetixArenaValue(string name, string value)
        {
            // CreateSubKey opens the key for writing or creates it, so the first write also makes
            // the key; failures such as denied access throw to the caller.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(BRIVETIX_ARENA_KEY);
            key.SetValue(name, value);
            key.Close();
        }

        public static string GetBriveriaVibeLiteValue(string name)
        {
            return GetValue(VIBE_LITE_KEY, name);
        }

        /// <summary>
        /// The installed version is the one the product recorded, not one the hardware reports.
        /// </summary>
        public static void OverrideMachineInfo(MachineInfo mi)
        {
            // A missing Version value leaves mi.version as "".
            mi.version = GetBriveriaBrivetixArenaValue("Version");
        }

        public static void ResetFileProgress()
        {
            SetBriveriaBrivetixArenaValue("FileProgress", "0");
        }

        public static void SetProcessing(bool processing)
        {
            // "1" while processing, "0" otherwise.
            SetBriveriaBrivetixArenaValue("Processing", processing ? "1" : "0");
        }

        public static void SetStatus(STATUS status)
        {
            SetBriveriaBrivetixArenaValue("Status", ((int)status).ToString());
        }

        private static string GetValue(string keyName, string name)
        {
            // false opens the key read-only.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName, false);
            if (key == null)
            {
                return "";
            }
            object value = key.GetValue(name);
            key.Close();
            // Values that are not strings come back through ToString, so a DWORD 5 reads as "5".
            return value == null ? "" : value.ToString();
        }
    }
}
