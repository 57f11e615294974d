/*
 * Wraps the Win32 private-profile API around a single INI file in the base directory, named after
 * Configure.ServiceName. The Config helpers fix the section to "Config". Reads pass an empty
 * default, so a missing file or key reads as an empty string.
 */
using System;
using System.Text;
using System.ServiceProcess;
using System.Runtime.InteropServices;

namespace Dorvitec.Sms.QueueSendServiceConfig
{
    public class Utils
    {
        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(String section, String key, String val, String filePath);

        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(String section, String key, String def, StringBuilder retVal, int size, string filePath);

        public static string GetProfileString(String section, String key, int size)
        {
            StringBuilder SB = new StringBuilder(size);

            // size counts characters including the terminator, so with 500 a longer value is cut
            // to 499 characters.
            GetPrivateProfileString(section, key, "", SB, size, string.Format(@"{0}\{1}.ini", Configure.GetBaseDirectory(), Configure.ServiceName));

            return SB.ToString();
        }

        public static string GetConfigString(string key)
        {
            // Every configuration read goes through this method, so all settings share the Config
            // section and the 500-character buffer.
            return GetProfileString("Config", key, 500);
        }

        public static long WriteProfileString(String section, String key, String val)
        {
            return WritePrivateProfileString(section, key, val, string.Format(@"{0}\{1}.ini", Configure.GetBaseDirectory(), Configure.ServiceName));
        }

        public static long WriteConfigString(string key, string val)
        {
            return WriteProfileString("Config", key, val);
        }
    }
}
