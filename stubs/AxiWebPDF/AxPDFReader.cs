// Stand-in for the AxiWebPDF ActiveX PDF reader with seal signing (not the real control): a plain control that
// shows the open PDF's file name and page count; its "签章" button stores one signature (an AcroForm field
// /FT /Sig with a /V signature dictionary) in the file with PDFsharp, and SignatureCount() counts them back.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace AxiWebPDF
{
    /// <summary>
    /// PDF阅读控件（含签章）
    /// </summary>
    public class AxPDFReader : UserControl
    {
        private readonly Label lblInfo;
        private readonly Button btnSign;
        private string m_FilePath;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AxPDFReader()
        {
            lblInfo = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            btnSign = new Button { Dock = DockStyle.Bottom, Text = "签章", Height = 32, Enabled = false };
            btnSign.Click += btnSign_Click;
            Controls.Add(lblInfo);
            Controls.Add(btnSign);
        }

        /// <summary>
        /// 是否允许签章（即签章按钮是否可用）
        /// </summary>
        public bool AllowSign
        {
            get { return btnSign.Enabled; }
            set { btnSign.Enabled = value; }
        }

        /// <summary>
        /// 打开本地PDF文件
        /// </summary>
        public void WebOpenLocalFile(string path)
        {
            m_FilePath = path;
            ShowInfo();
        }

        /// <summary>
        /// 已打开文件中的签章数
        /// </summary>
        public int SignatureCount()
        {
            if (m_FilePath == null || !File.Exists(m_FilePath)) return 0;
            using (PdfDocument doc = Open(m_FilePath, PdfDocumentOpenMode.Import))
            {
                return CountSignatures(doc);
            }
        }

        /// <summary>
        /// 关闭文件
        /// </summary>
        public void WebClose()
        {
            m_FilePath = null;
            lblInfo.Text = "";
        }

        private void btnSign_Click(object sender, EventArgs e)
        {
            if (m_FilePath == null) return;
            try
            {
                AddSignature(m_FilePath);
                ShowInfo();
            }
            catch (Exception ex)
            {
                MessageBox.Show("签章失败：" + ex.Message, "签章");
            }
        }

        /// <summary>
        /// 显示文件名、页数和签章数
        /// </summary>
        private void ShowInfo()
        {
            try
            {
                using (PdfDocument doc = Open(m_FilePath, PdfDocumentOpenMode.Import))
                {
                    lblInfo.Text = string.Format("文件：{0}\r\n页数：{1}\r\n签章数：{2}",
                        Path.GetFileName(m_FilePath), doc.PageCount, CountSignatures(doc));
                }
            }
            catch (Exception ex)
            {
                lblInfo.Text = string.Format("文件：{0}\r\n无法打开：{1}", Path.GetFileName(m_FilePath), ex.Message);
            }
        }

        /// <summary>
        /// 读入内存打开，不占用文件
        /// </summary>
        private static PdfDocument Open(string path, PdfDocumentOpenMode mode)
        {
            return PdfReader.Open(new MemoryStream(File.ReadAllBytes(path)), mode);
        }

        /// <summary>
        /// 在文件中加一个签章（签名域及其签名字典，放在第一页），并保存
        /// </summary>
        private static void AddSignature(string path)
        {
            PdfDocument doc = Open(path, PdfDocumentOpenMode.Modify);
            PdfDictionary catalog = doc.Internals.Catalog;
            PdfDictionary acroForm = catalog.Elements.GetDictionary("/AcroForm");
            if (acroForm == null)
            {
                acroForm = new PdfDictionary(doc);
                doc.Internals.AddObject(acroForm);
                catalog.Elements.SetReference("/AcroForm", acroForm);
            }
            PdfArray fields = acroForm.Elements.GetArray("/Fields");
            if (fields == null)
            {
                fields = new PdfArray(doc);
                acroForm.Elements["/Fields"] = fields;
            }
            acroForm.Elements.SetInteger("/SigFlags", 1);

            int n = CountSignatures(doc) + 1;
            PdfDictionary sig = new PdfDictionary(doc);
            sig.Elements.SetName("/Type", "/Sig");
            sig.Elements.SetName("/Filter", "/ZBTools.SoftSeal");
            sig.Elements["/Name"] = new PdfString("签章" + n, PdfStringEncoding.Unicode);
            sig.Elements["/Reason"] = new PdfString("签章", PdfStringEncoding.Unicode);
            sig.Elements.SetString("/M", "D:" + DateTime.Now.ToString("yyyyMMddHHmmss"));
            doc.Internals.AddObject(sig);

            PdfPage page = doc.Pages[0];
            PdfDictionary field = new PdfDictionary(doc);
            field.Elements.SetName("/Type", "/Annot");
            field.Elements.SetName("/Subtype", "/Widget");
            field.Elements.SetName("/FT", "/Sig");
            field.Elements["/T"] = new PdfString("Signature" + n);
            field.Elements["/Rect"] = new PdfArray(doc, new PdfInteger(0), new PdfInteger(0), new PdfInteger(0), new PdfInteger(0));
            field.Elements.SetInteger("/F", 132);
            field.Elements.SetReference("/P", page);
            field.Elements.SetReference("/V", sig);
            doc.Internals.AddObject(field);
            fields.Elements.Add(field.Reference);

            PdfArray annots = page.Elements.GetArray("/Annots");
            if (annots == null)
            {
                annots = new PdfArray(doc);
                page.Elements["/Annots"] = annots;
            }
            annots.Elements.Add(field.Reference);

            byte[] data;
            using (MemoryStream ms = new MemoryStream())
            {
                doc.Save(ms, false);
                data = ms.ToArray();
            }
            File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// 统计签名域（/FT /Sig 且有 /V）的个数
        /// </summary>
        private static int CountSignatures(PdfDocument doc)
        {
            PdfDictionary acroForm = doc.Internals.Catalog.Elements.GetDictionary("/AcroForm");
            if (acroForm == null) return 0;
            return CountFields(acroForm.Elements.GetArray("/Fields"), null);
        }

        private static int CountFields(PdfArray fields, string parentType)
        {
            if (fields == null) return 0;
            int count = 0;
            foreach (PdfItem item in fields.Elements)
            {
                PdfDictionary field = (item is PdfReference ? ((PdfReference)item).Value : item) as PdfDictionary;
                if (field == null) continue;
                string type = field.Elements.ContainsKey("/FT") ? field.Elements.GetName("/FT") : parentType;
                if (type == "/Sig" && field.Elements.GetObject("/V") != null) count++;
                count += CountFields(field.Elements.GetArray("/Kids"), type);
            }
            return count;
        }
    }
}
