// Stand-in for Microsoft.Office.Interop.Word (not the real library): opening a document and exporting it as PDF
// hands the conversion to LibreOffice (soffice --headless --convert-to pdf).
using System;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// 导出格式
    /// </summary>
    public enum WdExportFormat
    {
        wdExportFormatPDF = 17
    }

    /// <summary>
    /// Word 程序
    /// </summary>
    public class Application
    {
        /// <summary>
        /// 文档集合
        /// </summary>
        public Documents Documents { get; } = new Documents();

        /// <summary>
        /// 退出程序
        /// </summary>
        public void Quit()
        {
        }
    }

    /// <summary>
    /// 文档集合
    /// </summary>
    public class Documents
    {
        /// <summary>
        /// 打开文档
        /// </summary>
        public Document Open(string fileName)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("文件不存在", fileName);
            return new Document(fileName);
        }
    }

    /// <summary>
    /// 文档
    /// </summary>
    public class Document
    {
        private readonly string m_FileName;

        internal Document(string fileName)
        {
            m_FileName = fileName;
        }

        /// <summary>
        /// 导出为PDF（由 LibreOffice 转换）
        /// </summary>
        public void ExportAsFixedFormat(string outputFileName, WdExportFormat exportFormat)
        {
            // exportFormat is never read, so the output is always PDF, while Word can also export
            // XPS; Close and Quit do nothing here, as no Word process is running.
            string workDir = Path.Combine(Path.GetTempPath(), "zbtools_word_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(workDir);
            try
            {
                // 按内容定扩展名：.doc 名下也可能是 .docx 内容
                byte[] head = new byte[2];
                using (FileStream fs = File.OpenRead(m_FileName))
                {
                    fs.Read(head, 0, 2);
                }
                string ext = head[0] == 'P' && head[1] == 'K' ? ".docx" : Path.GetExtension(m_FileName);
                string input = Path.Combine(workDir, "document" + ext);
                File.Copy(m_FileName, input);

                string profile = new Uri(Path.Combine(Path.GetTempPath(), "zbtools_soffice_" + Process.GetCurrentProcess().Id)).AbsoluteUri;
                ProcessStartInfo psi = new ProcessStartInfo("soffice",
                    string.Format("-env:UserInstallation={0} --headless --convert-to pdf --outdir \"{1}\" \"{2}\"", profile, workDir, input));
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                using (Process p = Process.Start(psi))
                {
                    p.StandardOutput.ReadToEnd();
                    p.StandardError.ReadToEnd();
                    p.WaitForExit();
                }

                string pdf = Path.Combine(workDir, "document.pdf");
                if (!File.Exists(pdf)) throw new IOException("PDF转换失败：" + m_FileName);
                File.Copy(pdf, outputFileName, true);
            }
            finally
            {
                Directory.Delete(workDir, true);
            }
        }

        /// <summary>
        /// 关闭文档
        /// </summary>
        public void Close()
        {
        }
    }
}
