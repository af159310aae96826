/*
 * Modal dialog that lists burner names and, after OK, reports the index of the chosen one through
 * driverIdx; the first entry is preselected when any exist.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZBTools
{
    /// <summary>
    /// 有多个刻录机时选择其中一个
    /// </summary>
    public class selectDriver : Form
    {
        private ListBox lstDriver;
        /// <summary>
        /// Stays -1 unless OK is accepted with a selection, so it is also -1 after Cancel.
        /// </summary>
        private int m_driverIdx = -1;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="drivers">刻录机名称</param>
        public selectDriver(List<string> drivers)
        {
            InitializeComponent();
            foreach (string s in drivers)
            {
                lstDriver.Items.Add(s);
            }
            if (lstDriver.Items.Count > 0) lstDriver.SelectedIndex = 0;
        }

        /// <summary>
        /// 选中的刻录机序号
        /// </summary>
        public int driverIdx
        {
            get { return m_driverIdx; }
        }

        private void InitializeComponent()
        {
            Label label = new Label();
            lstDriver = new ListBox();
            Button btnOK = new Button();
            Button btnCancel = new Button();
            SuspendLayout();

            label.Location = new Point(12, 9);
            label.Size = new Size(300, 20);
            label.Text = "请选择刻录机：";

            lstDriver.Location = new Point(12, 32);
            lstDriver.Size = new Size(320, 100);
            lstDriver.DoubleClick += btnOK_Click;

            btnOK.Location = new Point(176, 140);
            btnOK.Size = new Size(75, 25);
            btnOK.Text = "确定";
            btnOK.Click += btnOK_Click;
            btnCancel.Location = new Point(257, 140);
            btnCancel.Size = new Size(75, 25);
            btnCancel.Text = "取消";
            btnCancel.DialogResult = DialogResult.Cancel;

            ClientSize = new Size(344, 177);
            Controls.Add(label);
            Controls.Add(lstDriver);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "选择刻录机";
            ResumeLayout(false);
        }

        /// <summary>
        /// Shared by the OK button, the Enter key and a double-click on the list; an empty
        /// selection shows a warning and keeps the dialog open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (lstDriver.SelectedIndex < 0)
            {
                MessageBox.Show(this, "请选择刻录机！", "选择刻录机", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            m_driverIdx = lstDriver.SelectedIndex;
            DialogResult = DialogResult.OK;
        }
    }
}
