/*
 * A window that hosts the AxPDFReader ActiveX control to open a local PDF, either with signing
 * allowed (SetPdf) or for viewing only (SetViewOnlyPdf). When the window closes it saves the
 * control's signature count and then calls WebClose. GetSignCount reports that saved count, so it
 * is meaningful only after the window has closed.
 */
using System.Drawing;
using System.Windows.Forms;
using AxiWebPDF;

namespace ZBTools
{
    /// <summary>
    /// PDF查看和签章窗口
    /// </summary>
    public class FrmSign : Form
    {
        private AxPDFReader axPDFReader;
        private int m_signCount = 0;

        public FrmSign()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            axPDFReader = new AxPDFReader();
            SuspendLayout();
            axPDFReader.Dock = DockStyle.Fill;
            ClientSize = new Size(800, 600);
            Controls.Add(axPDFReader);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "PDF签章";
            FormClosed += FrmSign_FormClosed;
            ResumeLayout(false);
        }

        private void FrmSign_FormClosed(object sender, FormClosedEventArgs e)
        {
            // 关闭文件前记下签章个数，供关闭后的 GetSignCount 使用
            m_signCount = axPDFReader.SignatureCount();
            axPDFReader.WebClose();
        }

        /// <summary>
        /// 打开PDF文件进行签章
        /// </summary>
        /// <param name="strPdf">PDF文件路径</param>
        public void SetPdf(string strPdf)
        {
            Text = "PDF签章 - " + System.IO.Path.GetFileName(strPdf);
            // AllowSign is set before the file is opened, so the document opens with signing
            // already allowed or already blocked.
            axPDFReader.AllowSign = true;
            axPDFReader.WebOpenLocalFile(strPdf);
        }

        /// <summary>
        /// 只查看PDF文件，不能签章
        /// </summary>
        /// <param name="strPdf">PDF文件路径</param>
        public void SetViewOnlyPdf(string strPdf)
        {
            Text = "查看PDF - " + System.IO.Path.GetFileName(strPdf);
            axPDFReader.AllowSign = false;
            axPDFReader.WebOpenLocalFile(strPdf);
        }

        /// <summary>
        /// 窗口关闭时文件的签章个数
        /// </summary>
        public int GetSignCount()
        {
            // Returns 0 until the window has closed, because the count is recorded only in
            // FrmSign_FormClosed.
            return m_signCount;
        }
    }
}
