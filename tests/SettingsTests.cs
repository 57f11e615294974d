/*
 * Checks that OptionsSettings and Utils.WriteConfigString store values in an ini file named after
 * Configure.ServiceName in the base directory, and that Configure.ConfigData reads the same values
 * back. Also checks that SelectDataSource returns an edited connection string only after OK.
 * Parallel runs are disabled for the whole assembly because both test classes share that ini file,
 * services.txt, the current directory and the console.
 */
using System;
using System.Data.SqlClient;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorvitec.Sms.QueueSendServiceConfig.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// This is the path settings are written to, so deleting it makes OptionsSettings fall back
        /// to defaults.
        /// </summary>
        public static readonly string IniPath = Path.Combine(Configure.GetBaseDirectory(), Configure.ServiceName + ".ini");

        public SettingsTests()
        {
            // Each test starts with no ini file.
            File.Delete(IniPath);
        }

        [Fact]
        public void EditsAreWrittenToTheIniFileAndReadBack()
        {
            OptionsSettings settings = new OptionsSettings();
            settings.ConnectionString = "Data Source=db;Initial Catalog=sms";
            settings.Interval = 30;
            settings.LogDir = @"D:\logs";
            settings.InstallServiceDisplayName = "短信服务";
            settings.InstallServiceName = "SmsSvc";

            // Expects a single [Config] section whose keys appear in the order they were first
            // written.
            Assert.Equal(new[] { "[Config]", "ConnectionString=Data Source=db;Initial Catalog=sms", "Interval=30",
                @"LogDir=D:\logs", "InstallServiceDisplayName=短信服务", "InstallServiceName=SmsSvc" }, File.ReadAllLines(IniPath));
            Assert.Equal("Data Source=db;Initial Catalog=sms", Configure.ConfigData.ConnectionString);
            Assert.Equal(30, Configure.ConfigData.Interval);
            Assert.Equal(@"D:\logs", Configure.ConfigData.LogDir);
            Assert.Equal("短信服务", Configure.ConfigData.InstallServiceDisplayName);
            Assert.Equal("SmsSvc", Configure.ConfigData.InstallServiceName);
            // Version is never written to the file, yet it still reads as 1.0.
            Assert.Equal("1.0", settings.Version);
        }

        [Fact]
        public void IntervalReadsZeroWithoutANumber()
        {
            // A non-numeric value reads back as 0 instead of throwing.
            Utils.WriteConfigString("Interval", "five");
            Assert.Equal(0, new OptionsSettings().Interval);
        }

        [Fact]
        public void EmptiedServiceNamesReadBackAsTheDefault()
        {
            OptionsSettings settings = new OptionsSettings();
            // Setting an empty string on either name makes it read back as Configure.ServiceName.
            settings.InstallServiceName = "";
            settings.InstallServiceDisplayName = "";
            Assert.Equal(Configure.ServiceName, settings.InstallServiceName);
            Assert.Equal(Configure.ServiceName, settings.InstallServiceDisplayName);
        }

        [Fact]
        public void RewritingAKeyKeepsTheOthers()
        {
            Utils.WriteConfigString("LogDir", "a");
            Utils.WriteConfigString("Interval", "5");
            // Rewriting LogDir replaces its line, so one LogDir= line remains and Interval,
            // written in between, keeps 5.
            Utils.WriteConfigString("LogDir", "b");
            Assert.Equal("b", Configure.ConfigData.LogDir);
            Assert.Equal(5, Configure.ConfigData.Interval);
            Assert.Single(File.ReadAllLines(IniPath), line => line.StartsWith("LogDir="));
        }

        [Fact]
        public void SelectDataSourceStoresTheChoiceOnOkOnly()
        {
            SelectDataSource editor = new SelectDataSource();
            string old = "Data Source=old;Initial Catalog=sms";
            // The edit style is checked with a null context.
            Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(null));

            // On OK the data source becomes new while Initial Catalog sms survives, so keys that
            // weren't edited are kept.
            SqlConnectionStringBuilder chosen = new SqlConnectionStringBuilder((string)editor.EditValue(null, new EditorService("new", true), old));
            Assert.Equal("new", chosen.DataSource);
            Assert.Equal("sms", chosen.InitialCatalog);
            // On Cancel the untouched original string comes back.
            Assert.Equal(old, editor.EditValue(null, new EditorService("new", false), old));
        }

        /// <summary>
        /// Shows the editor's dialog as the grid does, chooses a data source in it and clicks OK or Cancel.
        /// </summary>
        class EditorService : IServiceProvider, IWindowsFormsEditorService
        {
            readonly string dataSource;
            readonly bool ok;

            public EditorService(string dataSource, bool ok)
            {
                this.dataSource = dataSource;
                this.ok = ok;
            }

            public object GetService(Type serviceType)
            {
                // Answers only for the editor-service type, which is the one EditValue requests.
                return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            }

            public DialogResult ShowDialog(Form dialog)
            {
                // Editing and clicking wait until the dialog is shown, so the button's
                // DialogResult closes a modal loop that is already running.
                dialog.Shown += delegate
                {
                    ((SqlConnectionStringBuilder)dialog.Controls.OfType<PropertyGrid>().Single().SelectedObject).DataSource = dataSource;
                    ((Button)(ok ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
                };
                return dialog.ShowDialog();
            }

            /// <summary>
            /// EditValue never calls this or DropDownControl, but the interface requires both.
            /// </summary>
            public void CloseDropDown()
            {
            }

            public void DropDownControl(Control control)
            {
            }
        }
    }
}
