/*
 * A window that lists the key number and the signing certificate's details for the plugged-in key
 * in a two-column list view. On Load it asks UsbKeyBLL for the key number, then for the
 * certificate as Base64. It decodes the certificate into an X509Certificate2 to show its subject,
 * issuer, serial number and validity period. A missing or unreadable certificate is shown as a
 * single row of text instead.
 */
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using ZBTools.BLL;

namespace ZBTools
{
    /// <summary>
    /// 显示当前加密锁中的数字证书信息
    /// </summary>
    public class FrmCA : Form
    {
        private ListView lvCert;

        public FrmCA()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lvCert = new ListView();
            Button btnClose = new Button();
            SuspendLayout();

            lvCert.Location = new Point(12, 12);
            lvCert.Size = new Size(520, 180);
            lvCert.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lvCert.View = View.Details;
            lvCert.FullRowSelect = true;
            lvCert.GridLines = true;
            lvCert.Columns.Add("项目", 110);
            lvCert.Columns.Add("内容", 400);

            btnClose.Location = new Point(457, 200);
            btnClose.Size = new Size(75, 25);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.Text = "关闭";
            btnClose.Click += (s, e) => Close();

            ClientSize = new Size(544, 237);
            Controls.Add(lvCert);
            Controls.Add(btnClose);
            CancelButton = btnClose;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "数字证书信息";
            Load += FrmCA_Load;
            ResumeLayout(false);
        }

        private void FrmCA_Load(object sender, EventArgs e)
        {
            AddItem("加密锁锁号", UsbKeyBLL.GetSelCertOperNo(CommonBLL.KeyType.CA锁));
            // Handle.ToInt64 passes the window handle that GetSignSC takes; the handle already
            // exists when Load runs.
            string certContent = UsbKeyBLL.GetSignCertContent(UsbKeyBLL.GetSignSC(Handle.ToInt64()));
            if (string.IsNullOrEmpty(certContent))
            {
                AddItem("证书", "未读取到数字证书，请检查加密锁是否插好。");
                return;
            }
            try
            {
                // Base64 text that cannot be decoded, or bytes that do not form a certificate,
                // throw here and are shown by the catch below.
                X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(certContent));
                AddItem("证书持有者", cert.Subject);
                AddItem("颁发者", cert.Issuer);
                AddItem("证书序列号", cert.SerialNumber);
                AddItem("有效期起", cert.NotBefore.ToString("yyyy-MM-dd HH:mm:ss"));
                AddItem("有效期止", cert.NotAfter.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            catch (Exception err)
            {
                // The exception message goes into the list instead of an error box, so the key
                // number row is still shown.
                AddItem("证书", "数字证书无法解析：" + err.Message);
            }
        }

        private void AddItem(string name, string value)
        {
            lvCert.Items.Add(new ListViewItem(new string[] { name, value }));
        }
    }
}
