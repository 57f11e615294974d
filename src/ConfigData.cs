/*
 * Reads the service's settings from the Config section of its INI file through
 * Utils.GetConfigString. No value is cached: every property get goes back to the file, so edits
 * written by the settings grid are seen on the next read.
 */
namespace Dorvitec.Sms.QueueSendServiceConfig
{
    public class ConfigData
    {
        public int Interval
        {
            get
            {
                int result = 0;
                // TryParse leaves result at 0 when the entry is missing, empty or not an integer,
                // so "abc" or "5s" both come back as 0 rather than throwing.
                int.TryParse(Utils.GetConfigString("Interval"), out result);
                return result;
            }
        }

        public string ConnectionString
        {
            get
            {
                return Utils.GetConfigString("ConnectionString");
            }
        }

        public string LogDir
        {
            get
            {
                return Utils.GetConfigString("LogDir");
            }
        }

        public string InstallServiceDisplayName
        {
            get
            {
                string s =Utils.GetConfigString("InstallServiceDisplayName");
                // An empty or missing entry falls back to Configure.ServiceName.
                if (string.IsNullOrEmpty(s))
                    return Configure.ServiceName;
                return s;
            }
        }

        public string InstallServiceName
        {
            get
            {
                string s = Utils.GetConfigString("InstallServiceName");
                // An empty or missing entry falls back to Configure.ServiceName.
                if (string.IsNullOrEmpty(s))
                    return Configure.ServiceName;
                return s;
            }
        }
    }
}
