/*
 * Drives MainForm through its toolbar and checks both the message box text and the files the
 * service commands touch. Each test starts in the program's base directory with the settings ini,
 * services.txt and net.log deleted, so earlier results can't carry over. The form is shown in the
 * constructor and disposed afterwards. Click reads and closes the message box from a timer, and
 * WaitUntil polls for file changes that may land after the click returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Dorvitec.Sms.QueueSendServiceConfig.Tests
{
    /// <summary>
    /// Runs with stubs/ on PATH, in the program's folder, where the service stand-ins keep
    /// services.txt and net.log.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Each test gets a fresh form because xUnit creates a new instance of the class for every
        /// test.
        /// </summary>
        readonly MainForm form = new MainForm();

        public MainFormTests()
        {
            // Relative names such as services.txt and net.log resolve against this directory, so
            // it is set before anything is deleted.
            Environment.CurrentDirectory = Configure.GetBaseDirectory();
            File.Delete(SettingsTests.IniPath);
            File.Delete("services.txt");
            File.Delete("net.log");
            // A ToolStripItem reports Visible as false while its strip isn't shown, so the toolbar
            // test needs the form on screen.
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        [Fact]
        public void StartShowsTheToolbarAndTheSettings()
        {
            // Only visible items are compared, in toolbar order: install, uninstall, start and
            // stop service.
            Assert.Equal(new[] { "安装服务", "卸载服务", "启动服务", "停止服务" },
                form.Controls.OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().Where(item => item.Visible).Select(item => item.Text));
            Assert.IsType<OptionsSettings>(form.Controls.OfType<PropertyGrid>().Single().SelectedObject);
        }

        [Fact]
        public void SendNowCallsTheQueueSendService()
        {
            // DoSend reports the send time on the console. The original writer is restored in
            // finally so later tests don't keep writing into this buffer.
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // btnRun_Click is private, so it is invoked through reflection with a null sender.
                typeof(MainForm).GetMethod("btnRun_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            }
            finally
            {
                Console.SetOut(console);
            }
            // Only the date part is compared, so the seconds between sending and checking don't
            // matter.
            Assert.Contains("SmsQueue.DoSend " + DateTime.Now.ToString("yyyy-MM-dd"), output.ToString());
        }

        [Fact]
        public void InstallAddsTheConfiguredServiceOnce()
        {
            // The form reads this setting when the button is clicked, so writing it after the form
            // was created still takes effect.
            new OptionsSettings().InstallServiceName = "SmsSvc";

            Assert.Equal("执行安装服务[SmsSvc]完毕", Click("btnInstall"));
            WaitUntil(() => File.Exists("services.txt") && File.ReadAllLines("services.txt").Contains("SmsSvc"));
            // The second click finds SmsSvc already listed and refuses, so the file keeps exactly
            // one line.
            Assert.Equal("服务[SmsSvc]已经存在。", Click("btnInstall"));
            Assert.Equal(new[] { "SmsSvc" }, File.ReadAllLines("services.txt"));
        }

        [Fact]
        public void UninstallRemovesTheConfiguredService()
        {
            // The Other entry shows that only the configured name is removed.
            File.WriteAllLines("services.txt", new[] { "Other", Configure.ServiceName });

            Assert.Equal("执行卸载服务[DorvitecSmsQueueSendService]完毕。", Click("btnUnInstall"));
            WaitUntil(() => !File.ReadAllLines("services.txt").Contains(Configure.ServiceName));
            Assert.Equal(new[] { "Other" }, File.ReadAllLines("services.txt"));
        }

        [Fact]
        public void StartRunsNetStart()
        {
            File.WriteAllLines("services.txt", new[] { Configure.ServiceName });
            // The start message uses the display name, while the net command uses the service
            // name.
            new OptionsSettings().InstallServiceDisplayName = "短信服务";

            Assert.Equal("执行启动服务[短信服务]完毕。", Click("btnStart"));
            WaitUntil(() => File.Exists("net.log") && File.ReadAllLines("net.log").Length > 0);
            Assert.Equal(new[] { "NET START DorvitecSmsQueueSendService" }, File.ReadAllLines("net.log"));
        }

        [Fact]
        public void StopRunsNetStop()
        {
            File.WriteAllLines("services.txt", new[] { Configure.ServiceName });

            Assert.Equal("执行停止服务[DorvitecSmsQueueSendService]完毕。", Click("btnStop"));
            WaitUntil(() => File.Exists("net.log") && File.ReadAllLines("net.log").Length > 0);
            Assert.Equal(new[] { "NET STOP DorvitecSmsQueueSendService" }, File.ReadAllLines("net.log"));
        }

        [Fact]
        public void ServiceNotListedRunsNothing()
        {
            // Lowercase smssvc must not count as SmsSvc, so every command reports the service as
            // missing.
            File.WriteAllLines("services.txt", new[] { "smssvc" });
            new OptionsSettings().InstallServiceName = "SmsSvc";

            Assert.Equal("服务[SmsSvc]不存在。", Click("btnUnInstall"));
            Assert.Equal("服务[SmsSvc]不存在。", Click("btnStart"));
            Assert.Equal("服务[SmsSvc]不存在。", Click("btnStop"));
            // Waits in case a command still fires late, then checks that nothing was run and
            // services.txt is unchanged.
            Thread.Sleep(500);
            Assert.False(File.Exists("net.log"));
            Assert.Equal(new[] { "smssvc" }, File.ReadAllLines("services.txt"));
        }

        /// <summary>
        /// Clicks the toolbar button and gives the message it shows, closing the message box.
        /// </summary>
        string Click(string button)
        {
            string message = null;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                // The ticks still arrive on the UI thread while PerformClick is blocked inside the
                // message box's modal loop.
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    // The first open form other than the main one is taken as the message box, and
                    // ticks before it appears do nothing.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open != form);
                    if (box == null)
                        return;
                    // Mono's message box keeps its text here.
                    message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    // Closing the box ends its modal loop, which lets PerformClick return.
                    box.Close();
                };
                timer.Start();
                ((ToolStripButton)typeof(MainForm).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).PerformClick();
            }
            // Stays null if no box opened during the click.
            return message;
        }

        static void WaitUntil(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 50 ms for up to 10 seconds. The final assert checks once more, so a late
            // success passes and a timeout fails.
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(10))
                Thread.Sleep(50);
            Assert.True(done());
        }
    }
}
