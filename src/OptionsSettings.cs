/*
 * Adapter shown in the property grid. Attributes give each property its Chinese label, category
 * and description. Getters and setters go straight to the INI file, so there is no in-memory copy
 * and no separate save step. Most getters reuse ConfigData, so the two service-name fields show
 * Configure.ServiceName when unset. Setters write the raw value through Utils.WriteConfigString.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;


namespace Dorvitec.Sms.QueueSendServiceConfig
{
    [DefaultProperty("DataSource")]
    class OptionsSettings
    {
        private string version="1.0";
        /// <summary>
        /// Has no setter and is marked ReadOnly, so the grid displays the fixed "1.0" and offers no
        /// edit.
        /// </summary>
        [DisplayName("版本"), Category("通用"), ReadOnly(true), DefaultValue("1.0")]
        public string Version
        {
            get
            {
                return version;
            }
        }

        /// <summary>
        /// The Editor attribute makes the grid open SelectDataSource to edit this value instead of
        /// a plain text box.
        /// </summary>
        [DisplayName("瑞禾数据库"), Category("通用"),
            Description("瑞禾数据库。"),
            Editor(typeof(SelectDataSource), typeof(UITypeEditor))]
        public string ConnectionString
        {
            get
            {
                return Utils.GetConfigString("ConnectionString");
            }
            set
            {
                Utils.WriteConfigString("ConnectionString",value);
            }
        }

        [DisplayName("间隔时间(秒)"), Category("通用"),
               Description("间隔时间(秒)。"), DefaultValue("5")]
        public int Interval
        {
            get
            {
                return Configure.ConfigData.Interval;
            }
            set
            {
                // The grid converts the typed text to int before this runs, so only a formatted
                // integer is written, and ConfigData.Interval can parse it back.
                Utils.WriteConfigString("Interval", value.ToString());
            }
        }

        [DisplayName("日志路径"), Category("通用"),
           Description("日志路径。")]
        public string LogDir
        {
            get
            {
                return Configure.ConfigData.LogDir;
            }
            set
            {
                Utils.WriteConfigString("LogDir", value);
            }
        }

        [DisplayName("服务显示名称"), Category("通用"),
           Description("服务显示名称。")]
        public string InstallServiceDisplayName
        {
            get
            {
                return Configure.ConfigData.InstallServiceDisplayName;
            }
            set
            {
                // Saving an empty value makes the getter report Configure.ServiceName again,
                // because of ConfigData's fallback.
                Utils.WriteConfigString("InstallServiceDisplayName", value);
            }
        }

        [DisplayName("服务名称"), Category("通用"),
           Description("服务名称。")]
        public string InstallServiceName
        {
            get
            {
                return Configure.ConfigData.InstallServiceName;
            }
            set
            {
                // Changing this changes the name that the service buttons look for and pass to NET
                // START and NET STOP.
                Utils.WriteConfigString("InstallServiceName", value);
            }
        }
    }
}
