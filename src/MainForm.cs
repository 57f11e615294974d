/*
 * Windows Forms front end that installs, uninstalls, starts and stops the SMS queue service, and
 * edits its INI settings in a property grid. Each service button first looks for the configured
 * service name among the installed Windows services. It then launches InstallUtil or NET in a
 * hidden window and shows a completion message. The launched process is not waited for, so the
 * message confirms only that the command was started, not how it ended. Any exception raised
 * during the scan or the launch is shown in a message box instead of propagating.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;

namespace Dorvitec.Sms.QueueSendServiceConfig
{
    public partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // A new OptionsSettings is bound once on load; because its getters read the INI file
            // and its setters write it, each grid edit lands in the file at once.
            this.propertyGrid1.SelectedObject = new OptionsSettings();
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            try
            {
                // Matching below uses string ==, which is an exact, case-sensitive comparison
                // against each installed service's ServiceName.
                ServiceController[] services = ServiceController.GetServices();

                foreach (ServiceController controller in services)
                {
                    // InstallServiceName is a property that rereads the INI file, so this
                    // comparison reads the file once per installed service; an unset name falls
                    // back to Configure.ServiceName.
                    if (controller.ServiceName == Configure.ConfigData.InstallServiceName)
                    {
                        MessageBox.Show(string.Format("服务[{0}]已经存在。", Configure.ConfigData.InstallServiceName), "提示信息");
                        return;
                    }
                }
                // Both names are relative, so InstallUtil has to be found by the shell's search
                // and the service executable has to be in the current working directory.
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("InstallUtil", "Dorvitec.Sms.QueueSendService.exe");
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                // Process.Start can return null when no new process is created, which ?. absorbs;
                // Dispose only releases the handle while the installer keeps running.
                System.Diagnostics.Process.Start(startInfo)?.Dispose();
                MessageBox.Show(string.Format("执行安装服务[{0}]完毕", Configure.ConfigData.InstallServiceName), "提示信息");
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "提示信息");
            }
        }

        private void btnUnInstall_Click(object sender, EventArgs e)
        {
            try
            {

                bool serviceExists = false;

                ServiceController[] services = ServiceController.GetServices();

                foreach (ServiceController controller in services)
                {
                    if (controller.ServiceName == Configure.ConfigData.InstallServiceName)
                    {
                        serviceExists = true;
                        // The first match is enough, so the scan stops there.
                        break;
                    }
                }
                if (!serviceExists)
                {
                    MessageBox.Show(string.Format("服务[{0}]不存在。", Configure.ConfigData.InstallServiceName), "提示信息");
                    return;
                }

                // The /u switch makes InstallUtil uninstall the same executable.
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("InstallUtil", "/u Dorvitec.Sms.QueueSendService.exe");
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                System.Diagnostics.Process.Start(startInfo)?.Dispose();
                MessageBox.Show(string.Format("执行卸载服务[{0}]完毕。", Configure.ConfigData.InstallServiceName), "提示信息");
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "提示信息");
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            try
            {
                bool serviceExists = false;
                ServiceController[] services = ServiceController.GetServices();

                foreach (ServiceController controller in services)
                {
                    if (controller.ServiceName == Configure.ConfigData.InstallServiceName)
                    {
                        serviceExists = true;
                        break;
                    }
                }
                if (!serviceExists)
                {
                    MessageBox.Show(string.Format("服务[{0}]不存在。", Configure.ConfigData.InstallServiceName), "提示信息");
                    return;
                }
                // Quotes are stripped before the name is wrapped in quotes, so a name with spaces
                // stays one argument, e.g. My Svc becomes START "My Svc", and a"b becomes "ab".
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("NET", "START \"" + Configure.ConfigData.InstallServiceName.Replace("\"", "") + "\"");
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                System.Diagnostics.Process.Start(startInfo)?.Dispose();
                // The message shows the display name, while the existence check and the command
                // use the service name.
                MessageBox.Show(string.Format("执行启动服务[{0}]完毕。", Configure.ConfigData.InstallServiceDisplayName), "提示信息");
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "提示信息");
            }
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            try
            {
                bool serviceExists = false;
                ServiceController[] services = ServiceController.GetServices();

                foreach (ServiceController controller in services)
                {
                    if (controller.ServiceName == Configure.ConfigData.InstallServiceName)
                    {
                        serviceExists = true;
                        break;
                    }
                }
                if (!serviceExists)
                {
                    MessageBox.Show(string.Format("服务[{0}]不存在。", Configure.ConfigData.InstallServiceName), "提示信息");
                    return;
                }

                // Same quoting as the start handler, with STOP; the command runs asynchronously
                // like the others.
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("NET", "STOP \"" + Configure.ConfigData.InstallServiceName.Replace("\"", "") + "\"");
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                System.Diagnostics.Process.Start(startInfo)?.Dispose();
                MessageBox.Show(string.Format("执行停止服务[{0}]完毕。", Configure.ConfigData.InstallServiceDisplayName), "提示信息");
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "提示信息");
            }
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            // Runs one send pass in this process with the current time. The button is hidden in
            // the designer, and unlike the other handlers, exceptions are not caught here.
            Dorvitec.Services.SmsQueue.DoSend(DateTime.Now);
        }
    }
}
