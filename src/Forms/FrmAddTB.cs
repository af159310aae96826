/*
 * A dialog that collects an existing tender file, a project name and a save folder, and then asks
 * the main window to create a bid project file. The file and folder boxes are read-only and are
 * filled only through the browse dialogs; the name is taken from the tender file when left empty.
 * On OK the inputs are checked in order, the bid file path is built, and g_FrmTB.AddNewTBProject
 * is called. The caller must set g_FrmTB before OK is clicked.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ZBTools
{
    /// <summary>
    /// 新建投标项目对话框：选择招标文件，输入项目名称和保存位置
    /// </summary>
    public class FrmAddTB : Form
    {
        /// <summary>
        /// 主窗体
        /// </summary>
        public TBFrm g_FrmTB;

        private TextBox txtZBFile;
        private TextBox txtName;
        private TextBox txtDir;

        public FrmAddTB()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The OK button has no DialogResult and is also the AcceptButton, so Enter or a click runs
        /// btnOK_Click's checks, and the dialog closes only when they pass. Cancel closes it
        /// directly.
        /// </summary>
        private void InitializeComponent()
        {
            txtZBFile = new TextBox();
            txtName = new TextBox();
            txtDir = new TextBox();
            Button btnZBFile = new Button();
            Button btnDir = new Button();
            Button btnOK = new Button();
            Button btnCancel = new Button();
            SuspendLayout();

            AddLabel("招标文件：", 15);
            txtZBFile.Location = new Point(100, 12);
            txtZBFile.Size = new Size(300, 21);
            txtZBFile.ReadOnly = true;
            btnZBFile.Location = new Point(406, 11);
            btnZBFile.Size = new Size(60, 23);
            btnZBFile.Text = "浏览...";
            btnZBFile.Click += btnZBFile_Click;

            AddLabel("项目名称：", 48);
            txtName.Location = new Point(100, 45);
            txtName.Size = new Size(300, 21);

            AddLabel("保存位置：", 81);
            txtDir.Location = new Point(100, 78);
            txtDir.Size = new Size(300, 21);
            txtDir.ReadOnly = true;
            txtDir.Text = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            btnDir.Location = new Point(406, 77);
            btnDir.Size = new Size(60, 23);
            btnDir.Text = "浏览...";
            btnDir.Click += btnDir_Click;

            btnOK.Location = new Point(310, 118);
            btnOK.Size = new Size(75, 25);
            btnOK.Text = "确定";
            btnOK.Click += btnOK_Click;
            btnCancel.Location = new Point(391, 118);
            btnCancel.Size = new Size(75, 25);
            btnCancel.Text = "取消";
            btnCancel.DialogResult = DialogResult.Cancel;

            ClientSize = new Size(480, 155);
            Controls.Add(txtZBFile);
            Controls.Add(btnZBFile);
            Controls.Add(txtName);
            Controls.Add(txtDir);
            Controls.Add(btnDir);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "新建投标项目";
            ResumeLayout(false);
        }

        private void AddLabel(string text, int top)
        {
            Label label = new Label();
            label.Location = new Point(15, top);
            label.Size = new Size(85, 20);
            label.Text = text;
            Controls.Add(label);
        }

        private void btnZBFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "选择招标文件";
                dlg.Filter = "招标文件(*.JDZF)|*.JDZF";
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                txtZBFile.Text = dlg.FileName;
                // A name the user has already typed is kept. Otherwise "D:\bids\工程A.JDZF" fills in
                // the name "工程A".
                if (txtName.Text.Trim() == "")
                    txtName.Text = Path.GetFileNameWithoutExtension(dlg.FileName);
            }
        }

        private void btnDir_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = "选择投标项目的保存位置";
                dlg.SelectedPath = txtDir.Text;
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                txtDir.Text = dlg.SelectedPath;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string zbFile = txtZBFile.Text.Trim();
            string name = txtName.Text.Trim();
            string dir = txtDir.Text.Trim();
            // Each check stops at the first failure with its own warning and leaves the dialog
            // open for correction; a file or folder that was removed after browsing is caught here
            // too.
            if (zbFile == "" || !File.Exists(zbFile))
            {
                MessageBox.Show(this, "请选择招标文件！", "新建投标项目", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (name == "")
            {
                MessageBox.Show(this, "请输入项目名称！", "新建投标项目", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (dir == "" || !Directory.Exists(dir))
            {
                MessageBox.Show(this, "请选择保存位置！", "新建投标项目", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // For example, folder "D:\bids" and name "工程A" give "D:\bids\工程A.YMTF".
            string tbFile = Path.Combine(dir, name + ".YMTF");

            Cursor = Cursors.WaitCursor;
            g_FrmTB.AddNewTBProject(zbFile, tbFile);
            Cursor = Cursors.Default;
            // Setting DialogResult closes the modal dialog and returns OK to the caller.
            DialogResult = DialogResult.OK;
        }
    }
}
