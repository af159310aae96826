/*
 * Keeps the main form's project state in one XML document, g_strXmlPrj, rooted at lantenia.
 * Display values are stored as displayfield/item elements with name and value attributes, and
 * every read and write goes through GetDisplayItem. They can be flattened into one string and
 * split back into parallel lists. Files in the temp folder are stored as base64 under packfiles,
 * keyed by their path relative to TempDir, and keep a sign flag across repacks. The remaining
 * methods exchange data with the embedded web page through hidden ACAD_ fields and a script call,
 * and run bid-file generation on a progress dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using XmlTools;
using ZBTools.BLL;
using ZBTools.Model;

namespace ZBTools
{
    public partial class TBFrm
    {
        /// <summary>
        /// 当前批量生成是否为商务标文件（完成后合并商务标文件.pdf）
        /// </summary>
        private bool g_bBatSwbPdf = false;

        #region 显示值
        /// <summary>
        /// 取显示值节点 lantenia/displayfield/item[@name]，create 为真时不存在则创建
        /// </summary>
        private XmlElement GetDisplayItem(string name, bool create)
        {
            // Returns null whenever no project document is loaded, even when create is set, so
            // callers must handle null.
            XmlElement root = g_strXmlPrj.DocumentElement;
            if (root == null) return null;
            XmlElement field = root["displayfield"];
            if (field == null)
            {
                if (!create) return null;
                field = (XmlElement)root.AppendChild(g_strXmlPrj.CreateElement("displayfield"));
            }
            // Linear scan; when names are duplicated, the first item wins.
            foreach (XmlNode node in field.SelectNodes("item"))
            {
                if (((XmlElement)node).GetAttribute("name") == name) return (XmlElement)node;
            }
            if (!create) return null;
            XmlElement item = g_strXmlPrj.CreateElement("item");
            item.SetAttribute("name", name);
            return (XmlElement)field.AppendChild(item);
        }

        /// <summary>
        /// 取显示值，不存在时返回空串
        /// </summary>
        private string GetDisplayValue(string name)
        {
            XmlElement item = GetDisplayItem(name, false);
            return item == null ? "" : item.GetAttribute("value");
        }

        /// <summary>
        /// 设置显示值（存在则覆盖，否则添加）
        /// </summary>
        internal void SetValueByDisplayName(string name, string value)
        {
            XmlElement item = GetDisplayItem(name, true);
            // A null value is stored as an empty string, which GetDisplayValue cannot tell apart
            // from a missing item.
            if (item != null) item.SetAttribute("value", value ?? "");
        }

        /// <summary>
        /// 全部显示值串行化："名称\f值"，以"\v"连接；未打开工程时为空串
        /// </summary>
        internal string SerialValueFromXml()
        {
            // Example: items A=1 and B=2 give "A\f1\vB\f2", and SplitSeralValue turns that back
            // into names A, B and values 1, 2.
            XmlElement field = g_strXmlPrj.DocumentElement?["displayfield"];
            if (field == null) return "";
            List<string> pairs = new List<string>();
            foreach (XmlNode node in field.SelectNodes("item"))
            {
                pairs.Add(((XmlElement)node).GetAttribute("name") + "\f" + ((XmlElement)node).GetAttribute("value"));
            }
            return string.Join("\v", pairs.ToArray());
        }

        /// <summary>
        /// 拆分串行化的显示值，追加到名称、值两个列表
        /// </summary>
        internal void SplitSeralValue(string strSerial, ref ArrayList names, ref ArrayList values)
        {
            // Appends to the lists rather than replacing them, so callers pass fresh lists when
            // they want only this string's pairs.
            if (string.IsNullOrEmpty(strSerial)) return;
            foreach (string pair in strSerial.Split('\v'))
            {
                // Splits at the first \f, so anything after it, including further \f characters,
                // belongs to the value; pairs with no \f are dropped.
                int nIdx = pair.IndexOf('\f');
                if (nIdx < 0) continue;
                names.Add(pair.Substring(0, nIdx));
                values.Add(pair.Substring(nIdx + 1));
            }
        }

        /// <summary>
        /// 补齐工程Guid、工程创建时间
        /// </summary>
        private void FixDisplayNameValue()
        {
            // Each value is filled only when empty, so an existing Guid or time is never
            // overwritten; a CreateTime of DateTime.MinValue counts as unset.
            if (GetDisplayValue("工程Guid") == "" && !string.IsNullOrEmpty(currentProject.strGuid))
                SetValueByDisplayName("工程Guid", currentProject.strGuid);
            if (GetDisplayValue("工程创建时间") == "" && currentProject.CreateTime > DateTime.MinValue)
                SetValueByDisplayName("工程创建时间", currentProject.CreateTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }
        #endregion

        #region 工程文件打包
        /// <summary>
        /// 全路径转为相对临时目录的路径（反斜杠分隔）
        /// </summary>
        private string GetPackPath(string path)
        {
            // Example: with TempDir C:/T/P1, the file C:\T\P1\doc\a.pdf becomes doc\a.pdf. A path
            // outside the folder comes back whole, with its forward slashes turned into
            // backslashes.
            string dir = (currentProject.TempDir ?? "").Replace('/', '\\').TrimEnd('\\') + "\\";
            path = path.Replace('/', '\\');
            return path.StartsWith(dir, StringComparison.OrdinalIgnoreCase) ? path.Substring(dir.Length) : path;
        }

        /// <summary>
        /// 取 lantenia/packfiles 节点，create 为真时不存在则创建
        /// </summary>
        private XmlElement GetPackFiles(bool create)
        {
            XmlElement root = g_strXmlPrj.DocumentElement;
            if (root == null) return null;
            XmlElement pack = root["packfiles"];
            if (pack == null && create)
                pack = (XmlElement)root.AppendChild(g_strXmlPrj.CreateElement("packfiles"));
            return pack;
        }

        /// <summary>
        /// 取打包文件节点 packfiles/file[@path]，create 为真时不存在则创建
        /// </summary>
        private XmlElement GetPackFile(string path, bool create)
        {
            XmlElement pack = GetPackFiles(create);
            if (pack == null) return null;
            string strRel = GetPackPath(path);
            // Relative paths are compared case-insensitively, matching the Windows file system.
            foreach (XmlNode node in pack.SelectNodes("file"))
            {
                if (string.Equals(((XmlElement)node).GetAttribute("path"), strRel, StringComparison.OrdinalIgnoreCase))
                    return (XmlElement)node;
            }
            if (!create) return null;
            XmlElement file = g_strXmlPrj.CreateElement("file");
            file.SetAttribute("path", strRel);
            // New entries start unsigned and without content, and UnPackProjectFile skips entries
            // with no content.
            file.SetAttribute("sign", "0");
            return (XmlElement)pack.AppendChild(file);
        }

        private bool IsPackFileSign(string path)
        {
            XmlElement file = GetPackFile(path, false);
            return file != null && file.GetAttribute("sign") == "1";
        }

        private bool HasPackFile(string path)
        {
            return GetPackFile(path, false) != null;
        }

        private void AddPackFile(string path)
        {
            GetPackFile(path, true);
        }

        private void SetPackFileSign(string path, bool signed)
        {
            XmlElement file = GetPackFile(path, true);
            if (file != null) file.SetAttribute("sign", signed ? "1" : "0");
        }

        private void RemovePackFile(string path)
        {
            XmlElement file = GetPackFile(path, false);
            if (file != null) file.ParentNode.RemoveChild(file);
        }

        /// <summary>
        /// 把临时目录各子目录中的文件以base64写入工程XML（lantenia/packfiles/file[@path][@sign]），保留签章标记
        /// </summary>
        private void PackProjectFile()
        {
            if (g_strXmlPrj.DocumentElement == null || string.IsNullOrEmpty(currentProject.TempDir) || !Directory.Exists(currentProject.TempDir))
                return;
            XmlElement pack = GetPackFiles(true);
            // Sign flags are collected by relative path before the node is cleared. A file that
            // still exists keeps its flag; entries for deleted files disappear.
            Dictionary<string, string> signs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlNode node in pack.SelectNodes("file"))
                signs[((XmlElement)node).GetAttribute("path")] = ((XmlElement)node).GetAttribute("sign");
            // RemoveAll also drops any attributes on the packfiles element itself.
            pack.RemoveAll();
            foreach (string strFile in Directory.GetFiles(currentProject.TempDir, "*", SearchOption.AllDirectories))
            {
                string strRel = GetPackPath(strFile);
                // 临时目录根下的文件（TB.xml、tb.zip、OnBatPDF.txt等）为生成过程的中间文件，不打包
                if (strRel.IndexOf('\\') < 0) continue;
                XmlElement file = g_strXmlPrj.CreateElement("file");
                file.SetAttribute("path", strRel);
                file.SetAttribute("sign", signs.ContainsKey(strRel) ? signs[strRel] : "0");
                file.InnerText = Convert.ToBase64String(File.ReadAllBytes(strFile));
                pack.AppendChild(file);
            }
        }

        /// <summary>
        /// 从工程XML还原临时目录中的文件
        /// </summary>
        private void UnPackProjectFile()
        {
            XmlElement pack = GetPackFiles(false);
            if (pack == null || string.IsNullOrEmpty(currentProject.TempDir)) return;
            foreach (XmlNode node in pack.SelectNodes("file"))
            {
                // Entries made by AddPackFile or SetPackFileSign carry no content and are skipped,
                // so they never produce empty files.
                if (string.IsNullOrEmpty(node.InnerText)) continue;
                string strFile = Path.Combine(currentProject.TempDir, ((XmlElement)node).GetAttribute("path").Replace('\\', Path.DirectorySeparatorChar));
                // Missing subfolders are created, and an existing file at the path is overwritten.
                Directory.CreateDirectory(Path.GetDirectoryName(strFile));
                File.WriteAllBytes(strFile, Convert.FromBase64String(node.InnerText));
            }
        }

        /// <summary>
        /// 删除工程临时目录，并清除当前工程
        /// </summary>
        private void RemoveProjectDir()
        {
            string dir = currentProject.TempDir;
            if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
            {
                // A read-only file would make the recursive Directory.Delete fail, so every entry
                // and the folder itself are reset to normal attributes first.
                foreach (string entry in Directory.GetFileSystemEntries(dir, "*", SearchOption.AllDirectories))
                    File.SetAttributes(entry, FileAttributes.Normal);
                File.SetAttributes(dir, FileAttributes.Normal);
                Directory.Delete(dir, true);
            }
            // With an empty document, the display-value and pack helpers return empty results
            // until a project is loaded again.
            currentProject = new ProjectModel();
            g_strXmlPrj = new XmlDocument();
        }
        #endregion

        #region 文件树
        /// <summary>
        /// 是否联合体投标
        /// </summary>
        private bool IsLianhetiTB()
        {
            return GetDisplayValue("是否联合体投标") == "1";
        }

        /// <summary>
        /// 按名称取文件树节点 lantenia/filetree/item，找不到返回null
        /// </summary>
        private XmlNode GetFileTreeItem(string nodeText)
        {
            // Names are compared exactly, and the first item with that name is returned.
            foreach (XmlNode node in g_strXmlPrj.SelectNodes("lantenia/filetree/item"))
            {
                if (XmlHelper.GetAttributeInnerTxt(node, "name") == nodeText) return node;
            }
            return null;
        }

        /// <summary>
        /// 取生成PDF所用的Word模板（模板不随填写值变化）
        /// </summary>
        private string UpdateSrcWordPath(string strSrcWord, ArrayList names, ArrayList values)
        {
            // Returns the template unchanged; names and values are not used.
            return strSrcWord;
        }
        #endregion

        #region 网页交互
        /// <summary>
        /// 当前网页的文件名（小写），无网页时为空串
        /// </summary>
        private string GetPageName()
        {
            HtmlDocument doc = WebMain.Document;
            return doc == null || doc.Url == null ? "" : Path.GetFileName(doc.Url.LocalPath).ToLower();
        }

        /// <summary>
        /// 当前网页地址中的查询参数，不存在时为空串
        /// </summary>
        private string GetPageQuery(string key)
        {
            HtmlDocument doc = WebMain.Document;
            if (doc == null || doc.Url == null) return "";
            // A missing key gives an empty string instead of null, so callers can compare the
            // result with "" directly.
            return System.Web.HttpUtility.ParseQueryString(doc.Url.Query)[key] ?? "";
        }

        /// <summary>
        /// 把数据传给网页：ACAD_Txt = 数据，ACAD_Cmd = initdata，调用脚本 initdata()
        /// </summary>
        private void SetPageData(string strData)
        {
            HtmlDocument doc = WebMain.Document;
            // A page without both hidden fields is skipped silently; the script is called only
            // after both fields are filled.
            if (doc == null || doc.All["ACAD_Txt"] == null || doc.All["ACAD_Cmd"] == null) return;
            doc.All["ACAD_Txt"].SetAttribute("value", strData);
            doc.All["ACAD_Cmd"].SetAttribute("value", "initdata");
            doc.InvokeScript("initdata");
        }

        /// <summary>
        /// 把当前网页中有名称的输入项保存为显示值
        /// </summary>
        private void SaveHtmlInput()
        {
            HtmlDocument doc = WebMain.Document;
            if (doc == null || g_strXmlPrj.DocumentElement == null) return;
            foreach (string tag in new string[] { "input", "select", "textarea" })
            {
                foreach (HtmlElement el in doc.GetElementsByTagName(tag))
                {
                    string name = el.GetAttribute("name");
                    // Skips unnamed controls and the ACAD_ fields used by SetPageData, so data
                    // passed into the page is not saved back as display values.
                    if (name != "" && !name.StartsWith("ACAD_"))
                        SetValueByDisplayName(name, el.GetAttribute("value"));
                }
            }
        }

        /// <summary>
        /// 网页加载后传入该页的数据：起始页的工程列表，pdf.html、up.html的文件状态，error.html的检查结果
        /// </summary>
        private void OnUrlPageLoad(string url)
        {
            if (WebMain.Document == null) return;
            // Any page other than these four gets no data.
            switch (Path.GetFileName(new Uri(url).LocalPath).ToLower())
            {
                case "start.html":
                    SetPageData(tbBll.GetTBProjectSummaryJson());
                    break;
                case "pdf.html":
                    OnInitPdfPage();
                    break;
                case "up.html":
                    OnInitUpPage();
                    break;
                case "error.html":
                    InitErrorHtml(GetPageQuery("isValidPDF"));
                    break;
            }
        }

        /// <summary>
        /// 向pdf.html传入各文档的状态
        /// </summary>
        private void OnInitPdfPage()
        {
            InitPdfState();
        }

        /// <summary>
        /// 向up.html传入上传文档的状态
        /// </summary>
        private void OnInitUpPage()
        {
            InitPdfState();
        }

        /// <summary>
        /// 文件树中有pdf的节点的状态（nodeText 为节点名称或pdf文件名时只取该节点），以JSON传给当前网页
        /// </summary>
        private void InitPdfState()
        {
            if (WebMain.Document == null) return;
            string nodeText = GetPageQuery("nodeText");
            List<object> rows = new List<object>();
            // In XPath an item with no pdf attribute fails the != test, so only items with a
            // non-empty pdf path are listed.
            foreach (XmlNode node in g_strXmlPrj.SelectNodes("lantenia/filetree/item[@pdf!='']"))
            {
                string name = XmlHelper.GetAttributeInnerTxt(node, "name");
                string pdf = XmlHelper.GetAttributeInnerTxt(node, "pdf");
                // Keeps the text after the last backslash; with no backslash, LastIndexOf gives -1
                // and the whole path is used. Example: doc\商务标.pdf gives 商务标.pdf, which a nodeText
                // of 商务标 also matches.
                string file = pdf.Substring(pdf.LastIndexOf('\\') + 1);
                if (nodeText != "" && nodeText != name && nodeText != Path.GetFileNameWithoutExtension(file)) continue;
                string path = Path.Combine(currentProject.TempDir, pdf);
                int count = 0;
                // count receives the number of signatures found. A file counts as signed if it has
                // any, or if its pack entry is flagged.
                tbBll.IsSignPDF(path, axPDF, ref count);
                rows.Add(new
                {
                    name,
                    pdf,
                    file,
                    exists = File.Exists(path),
                    signed = count > 0 || IsPackFileSign(path),
                    signcount = count,
                    signpdf = XmlHelper.GetAttributeInnerTxt(node, "signpdf") == "1" ? "1" : "",
                    up = XmlHelper.GetAttributeInnerTxt(node, "up") == "1" ? "1" : ""
                });
            }
            SetPageData(JsonConvert.SerializeObject(rows));
        }

        /// <summary>
        /// 检查全部页面，把结果传给error.html
        /// </summary>
        private void InitErrorHtml(string isValidPDF)
        {
            if (GetPageName() != "error.html") return;
            ArrayList arrName = new ArrayList(), arrUrl = new ArrayList(), arrError = new ArrayList(), arrType = new ArrayList(), arrContent = new ArrayList();
            // Only the text true, in any letter case, turns on PDF checking. The five lists come
            // back in step and are combined into one row per entry.
            ValidateAllPage(ref arrName, ref arrUrl, ref arrError, ref arrType, ref arrContent, string.Equals(isValidPDF, "true", StringComparison.OrdinalIgnoreCase));
            List<object> rows = new List<object>();
            for (int i = 0; i < arrName.Count; i++)
                rows.Add(new { name = arrName[i], url = arrUrl[i], count = arrError[i], type = arrType[i], content = arrContent[i] });
            SetPageData(JsonConvert.SerializeObject(rows));
        }
        #endregion

        #region 生成
        /// <summary>
        /// 图片转为单页PDF
        /// </summary>
        private static void ImageToPdf(string strImage, string strPdf)
        {
            using (PdfDocument doc = new PdfDocument())
            {
                PdfPage page = doc.AddPage();
                using (XImage img = XImage.FromFile(strImage))
                {
                    // The page is sized to the image in points, so drawing the image at the origin
                    // at that size fills the page exactly.
                    page.Width = XUnit.FromPoint(img.PointWidth);
                    page.Height = XUnit.FromPoint(img.PointHeight);
                    using (XGraphics gfx = XGraphics.FromPdfPage(page))
                        gfx.DrawImage(img, 0, 0, img.PointWidth, img.PointHeight);
                }
                doc.Save(strPdf);
            }
        }

        /// <summary>
        /// 生成投标文件：TB.xml、.JDTF、.nJDTF
        /// </summary>
        private void GenerateTBFile()
        {
            if (g_strXmlPrj.DocumentElement == null) return;
            // Page inputs are saved, and the Guid and creation time filled in, before the values
            // are flattened, so validation and generation see the latest state.
            SaveHtmlInput();
            FixDisplayNameValue();
            ArrayList arrName1 = new ArrayList();
            ArrayList arrValue1 = new ArrayList();
            SplitSeralValue(SerialValueFromXml(), ref arrName1, ref arrValue1);
            // A non-empty string from validation is an error message, and it stops generation
            // before the progress dialog opens.
            string strError = tbBll.ValidateTBXml(arrName1, arrValue1, currentProject, Handle.ToInt64(), new string[0]);
            if (strError != "")
            {
                MessageBox.Show(strError);
                return;
            }
            // 先按次数2生成并复制出.nJDTF，最后按次数1写出带数字信封的.JDTF
            GenerateBidState state = new GenerateBidState { arrName1 = arrName1, arrValue1 = arrValue1, times = new int[] { 2, 1 }, form = this };
            frmProgress = new FrmProgressBar();
            frmProgress.Work = state.Run;
            result = frmProgress.ShowDialog(this);
            // Both the dialog result and the worker's own success flag must hold; only then is the
            // generated flag set and the project saved.
            if (result == DialogResult.OK && state.bSuccess)
            {
                SetValueByDisplayName("投标文件是否已生成", "1");
                SaveProject(false);
                MessageBox.Show("生成投标文件成功！");
            }
            else
            {
                MessageBox.Show("生成投标文件失败！" + frmProgress.Exception);
            }
        }
        #endregion
    }
}
