/*
 * Supplies the fixed service name, which also names the INI file, a shared ConfigData reader and
 * the executable's base directory.
 */
using System;


namespace Dorvitec.Sms.QueueSendServiceConfig
{
    public class Configure
    {
        public const string ServiceName = "DorvitecSmsQueueSendService";
        public static ConfigData ConfigData = new ConfigData();
        public static string GetBaseDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
