/*
 * Lets a PropertyGrid edit a connection-string property in a modal dialog. EditValue parses the
 * current string into a SqlConnectionStringBuilder and shows it in a nested grid with OK and
 * Cancel buttons, through the host's editor service. It returns the rebuilt string only when the
 * dialog ends with OK, and otherwise returns the value it was given.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Dorvitec.Sms.QueueSendServiceConfig
{
    /// <summary>
    /// Edits ConnectionString in a dialog where data source, database and login are chosen.
    /// </summary>
    public class SelectDataSource : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the grid show an ellipsis button, and clicking it calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            // The grid edits this builder directly, so its changes are read back only after OK.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder((string)value);
            using (Form form = new Form())
            {
                PropertyGrid grid = new PropertyGrid();
                grid.Dock = DockStyle.Fill;
                grid.SelectedObject = builder;
                Button btnOK = new Button();
                btnOK.Text = "确定";
                btnOK.DialogResult = DialogResult.OK;
                Button btnCancel = new Button();
                btnCancel.Text = "取消";
                btnCancel.DialogResult = DialogResult.Cancel;
                FlowLayoutPanel buttons = new FlowLayoutPanel();
                buttons.Dock = DockStyle.Bottom;
                buttons.FlowDirection = FlowDirection.RightToLeft;
                buttons.Height = 32;
                // With right-to-left flow the first control, Cancel, sits at the right edge and OK
                // sits to its left.
                buttons.Controls.AddRange(new Control[] { btnCancel, btnOK });
                form.Controls.Add(grid);
                form.Controls.Add(buttons);
                form.Text = "选择数据库";
                form.AcceptButton = btnOK;
                form.CancelButton = btnCancel;
                form.StartPosition = FormStartPosition.CenterParent;
                // AcceptButton and CancelButton let Enter and Esc end the modal loop with the
                // matching DialogResult.
                if (service.ShowDialog(form) == DialogResult.OK)
                    return builder.ConnectionString;
            }
            return value;
        }
    }
}
