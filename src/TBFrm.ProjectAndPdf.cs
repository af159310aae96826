/*
 * Runs the project lifecycle and PDF workflow of this form. It creates a project from a source
 * file and opens, saves and copies the project package. It turns uploaded images, Word files and
 * PDFs into project PDFs, fills Word templates and converts or prints them one at a time or in a
 * timer-driven batch, and merges a fixed set of PDFs into one outlined file. It also signs, views
 * and deletes PDFs. Shared state is currentProject (paths), g_strXmlPrj (project XML whose
 * lantenia/filetree/item nodes carry the xpdf, pdf, signpdf, up and filter attributes), and three
 * index-aligned g_ArrBatPDF lists that serve as the batch queue. OnBatPDF fills the queue and
 * starts m_TimerPDF; each tick runs OnBatPDF_Step only while the OnBatPDF.txt flag file is absent,
 * and an entry leaves the queue either in OnBatPDF_Step or in prn_OnFileSaved.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using CryptoKitLib;
using CryptoKitDigitalSignLib;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraNavBar;
using XmlTools;
using ZBTools.BLL;
using ZBTools.Model;
using File = System.IO.File;
using MessageBox = System.Windows.Forms.MessageBox;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using Timer = System.Windows.Forms.Timer;
using System.Diagnostics;
using Word = Microsoft.Office.Interop.Word;
using System.Threading;
using Control = System.Windows.Forms.Control;

namespace ZBTools
{
    public partial class TBFrm : RibbonForm
    {
        /// <summary>
        /// Builds a new project in a fixed order: model, silent save, summary, loading the source
        /// file's name/value pairs, writing the XML template to the project path, applying the
        /// pairs, saving again with a message, then building the tree and showing the first page.
        /// </summary>
        public void AddNewTBProject(string zbFileName, string tbFileName)
        {
            currentProject = tbBll.InitProjectModel();
            tbBll.UpdateProjectModel(currentProject, tbFileName);
            // The silent save runs before the project XML is replaced. If the model still has no
            // ProjectPath afterwards, creation stops before any summary or file is written.
            SaveProject(false);
            if (string.IsNullOrEmpty(currentProject.ProjectPath))
            {
                return;
            }

            tbBll.AddTBProjectSummary(currentProject);

            this.Text = "博远投标工具";
            g_strXmlPrj = new XmlDocument();
            SetControlState(false);
            // Controls stay disabled while the file loads into the two parallel ArrayLists passed
            // by ref. A failed load only shows a message, and the method carries on with whatever
            // entries were loaded.
            if (!tbBll.loadZBFile(currentProject.TempDir, zbFileName, ref zbNameArr, ref zbValueArr))
            {
                MessageBox.Show("加载招标文件失败，请先关闭本系统，然后再重新创建投标工程文件！");
            }
            SetControlState(true);
            var xmlPath = FileBLL.GetTBXmlTemplatePath();
            // The template is written to the project path before any values are applied, so the
            // project file exists even if a later step fails.
            g_strXmlPrj.Load(xmlPath);
            g_strXmlPrj.Save(currentProject.ProjectPath);
            //显示招标文件基本信息
            for (int i = 0; i < zbNameArr.Count; ++i)
            {
                // The loop counts by zbNameArr and indexes zbValueArr with the same i, so the
                // value list must hold at least as many entries as the name list.
                SetValueByDisplayName(zbNameArr[i].ToString(), zbValueArr[i].ToString());
            }

            SaveProject(true);
            InitTBFileTree();
            navBarCtrl_Left.Groups[0].ItemLinks[0].Item.Appearance.ForeColor =Color.Green;
            navBarGroupZB.Expanded = true;
            OnNavigate("招标文件基本信息.html");
            // The first new project (count 0 or less) gets no number in the title. With a count of
            // 2, the "{0}" slot becomes "2 " and the title reads "新建投标项目 2 - 博远投标工具".
            this.Text = string.Format("新建投标项目 {0}- 博远投标工具",
                                      g_nNewPrjCount <= 0
                                          ? ""
                                          : string.Format("{0} ", g_nNewPrjCount));
            g_nNewPrjCount++;
        }

        private void bOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            openDlg.Title = @"打开博远投标工程文件";
            openDlg.Filter = @"博远地铁监理投标工程文件(*.YMTF)|*.YMTF";
            if (DialogResult.OK != openDlg.ShowDialog())
                return;
            OnOpenProject(openDlg.FileName);
        }

        /// <summary>
        /// If a project is already open, the user chooses: Yes saves first, No discards, Cancel
        /// abandons the whole open. Both Yes and No then disable the controls and remove the
        /// current project directory before the new file is loaded.
        /// </summary>
        private void OnOpenProject(string strPrjPath)
        {
            if (g_bProject)
            {
                var result = MessageBox.Show("是否保存当前工程？", "", MessageBoxButtons.YesNoCancel,
                                             MessageBoxIcon.Question);
                if (DialogResult.No == result)
                {
                    SetControlState(false);
                }
                else if (DialogResult.Yes == result)
                {
                    bSave_ItemClick(null, null);
                    SetControlState(false);
                }
                else
                {
                    return;
                }
                RemoveProjectDir();
            }


            if (!File.Exists(strPrjPath))
            {
                MessageBox.Show(this, "工程文件不存在，可能已被移除！\n\n   " + strPrjPath, @"工程文件缺失", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // A missing file shows a warning and reopens the file dialog. Choosing a file
                // there re-enters this method through bOpen_ItemClick.
                bOpen_ItemClick(null, null);
            }
            else
            {
                SetControlState(true);
                // The XML is loaded from the path the model stores after this update, not from
                // strPrjPath directly.
                tbBll.UpdateProjectModel(currentProject, strPrjPath);
                g_strXmlPrj.Load(currentProject.ProjectPath);
                UnPackProjectFile();
                InitTBFileTree();
                // Fills a missing guid or creation time in the loaded XML after the tree is built
                // and before the display values are fixed.
                FixGuidAndCreateTime();
                FixDisplayNameValue();
                // Assumes the tree has at least one root node with a child. That child's Tag is
                // the page name used for the first navigation.
                tvwTBFile.SelectedNode = tvwTBFile.Nodes[0];
                var strUrl = FileBLL.GetTBDstUrlPath(tvwTBFile.Nodes[0].Nodes[0].Tag.ToString());
                WebMain.Navigate(strUrl);
                //write tender file info
                this.Text = string.Format("{0} - 博远投标工具", currentProject.ProjectPath);
                m_TimerMsg.Enabled = true;
                SetTBMsg();
            }
        }

        private void bSave_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveProject(true);
        }

        /// <summary>
        /// Returns true unless an exception occurs. Page input is written into the XML first, then
        /// the package is built, and only then is the XML saved to the project path.
        /// </summary>
        private bool SaveProject(bool isShowMsg)
        {
            try
            {
                GC.Collect();
                var strMsg = "";
                // With an empty ProjectPath, the summary update and the success message are both
                // skipped, but the input, package and XML steps still run.
                if (string.IsNullOrEmpty(currentProject.ProjectPath))
                {
                }
                else
                {
                    tbBll.UpdateTBProjectSummary(currentProject);
                    strMsg = "保存工程成功！";
                }
                SaveHtmlInput();
                PackProjectFile();

                // The XML is saved only when it has a root element, so an empty document never
                // overwrites the project file.
                if (null != g_strXmlPrj.DocumentElement)
                {
                    g_strXmlPrj.Save(currentProject.ProjectPath);
                }
                this.Text = string.Format("{0} - 博远投标工具", currentProject.ProjectPath);
                if (strMsg != "" && isShowMsg)
                    MessageBox.Show(strMsg);
                return true;
            }
            catch (Exception e)
            {
                // Any exception becomes a false return. A silent caller such as bSaveAs_ItemClick
                // must check the result itself.
                if (isShowMsg)
                    MessageBox.Show("保存失败！失败原因：" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Save As first saves silently, then copies the package file to the chosen path,
        /// overwriting any file already there. The open project keeps its own path.
        /// </summary>
        private void bSaveAs_ItemClick(object sender, ItemClickEventArgs e)
        {
            saveDlg.Title = @"另存工程文件";
            saveDlg.Filter = @"博远地铁监理投标工程文件(*.YMTF)|*.YMTF";
            if (DialogResult.OK != saveDlg.ShowDialog())
                return;
            if (!SaveProject(false))
            {
                MessageBox.Show("另存工程失败！");
                return;
            }
            // The package path is ProjectDir plus the project name with its extension swapped for
            // .YMTF. For example, ProjectDir "D:\p" with ProjectName "a.xml" gives "D:\p\a.YMTF".
            var srcFilePath = Path.Combine(currentProject.ProjectDir,Path.GetFileNameWithoutExtension(currentProject.ProjectName)+".YMTF");
            File.Copy(srcFilePath,saveDlg.FileName, true);
            MessageBox.Show("另存工程成功！");
        }

        /// <summary>
        /// Looks only at items marked up='1' and takes the filter of the first one, in document
        /// order, whose pdf attribute ends with strPdf. Because EndsWith is used, "b.pdf" also
        /// matches an item whose pdf is "ab.pdf".
        /// </summary>
        private string GetUploadFilter(string strPdf)
        {
            var strResult = string.Empty;
            var nodesUpload = g_strXmlPrj.SelectNodes("lantenia/filetree/item[@up='1']");
            foreach (XmlNode nodePdf in nodesUpload)
            {
                if (XmlHelper.GetAttributeInnerTxt(nodePdf, "pdf").EndsWith(strPdf))
                {
                    strResult = XmlHelper.GetAttributeInnerTxt(nodePdf, "filter");
                    break;
                }
            }
            // Falls back to a plain PDF filter when no item matches or the matching item has an
            // empty filter.
            if (string.IsNullOrEmpty(strResult))
                strResult = @"PDF文档|*.pdf";
            return strResult;
        }
        /// <summary>
        /// Imports the chosen file as the project PDF named strPdf. PDFs are copied, while images
        /// and Word files are converted inside a modal progress dialog; the tree and upload page
        /// are refreshed afterwards.
        /// </summary>
        private void OnUpPDF(string strPdf)
        {
            openDlg.Title = strPdf;
            openDlg.Filter = GetUploadFilter(strPdf);
            if (DialogResult.OK != openDlg.ShowDialog())
                return;
            var strDst = GetPdfSavePath(strPdf);

            // Any old file is deleted before the new one is produced, so a failed conversion
            // leaves no file at that path.
            if (File.Exists(strDst))
                File.Delete(strDst);
            Directory.CreateDirectory(Path.GetDirectoryName(strDst));
            var fInfo = new FileInfo(openDlg.FileName);
            // The extension is lowercased, so ".PDF" and ".Jpg" match their cases. Other
            // extensions do nothing except the final refresh.
            var extension = fInfo.Extension.ToLower();
            switch (extension)
            {
                case ".pdf":
                    File.WriteAllBytes(strDst, File.ReadAllBytes(openDlg.FileName));
                    break;
                case ".jpg":
                case ".jpeg":
                case ".bmp":
                    // An in-use source returns at once, skipping the tree and page refresh at the
                    // end.
                    if (FileBLL.IsFileInUse(openDlg.FileName))
                    {
                        MessageBox.Show("该文件被占用，请确认文件是否被打开！");
                        return;
                    }

                    frmProgress = new FrmProgressBar();
                    // For num 0, the callback maps progress n to a stage text: below 50 it is
                    // preparing, 50 to 99 it is generating the PDF, 100 up to nCountByPage it is
                    // uploading, and above that it is finished. For example, n 120 with
                    // nCountByPage 200 gives the uploading text. Any other num returns an empty
                    // string.
                    frmProgress.Progress += (num, n, nCountByPage) =>
                        {
                            var msg = "";
                            switch (num)
                            {
                                case 0://发送进度值
                                    if (n < 50)
                                    {
                                        msg = "准备上传";
                                    }
                                    else if (n < 100)
                                    {
                                        msg = "正在生成pdf";
                                    }
                                    else if (n <= nCountByPage)
                                    {
                                        msg = "正在上传";
                                    }
                                    else
                                    {
                                        msg = "上传完毕";
                                    }
                                    break;
                                case -1: //获取提示                           
                                    break;
                                case -2: //接收异常信息
                                    break;
                            }
                            return msg;
                        };
                    // The work delegate converts the image at its full path into strDst. The
                    // dialog result goes into the form-level result field, not a local.
                    frmProgress.Work = f => ImageToPdf(fInfo.FullName, strDst);
                    result = frmProgress.ShowDialog();
                    // OK means the work finished. Cancel shows the exception the progress form
                    // captured, and Abort means the user stopped it.
                    switch (result)
                    {
                        case DialogResult.OK:
                            MessageBox.Show("上传成功！");
                            break;
                        case DialogResult.Cancel:
                            MessageBox.Show("上传异常，因为:\n\n" + frmProgress.Exception);
                            break;
                        case DialogResult.Abort:
                            MessageBox.Show(@"用户终止");
                            break;
                    }
                    break;
                case ".doc":
                case ".docx":
                    if (FileBLL.IsFileInUse(openDlg.FileName))
                    {
                        MessageBox.Show("该文件被占用，请确认文件是否被打开！");
                        return;
                    }
                    frmProgress = new FrmProgressBar();
                    // Word conversion adds one more stage: n from 100 to 149 shows the conversion
                    // text, and uploading starts at 150.
                    frmProgress.Progress += (num, n, nCountByPage) =>
                        {
                            var msg = "";
                            switch (num)
                            {
                                case 0://发送进度值

                                    if (n < 50)
                                    {
                                        msg = "准备上传";
                                    }
                                    else if (n < 100)
                                    {
                                        msg = "正在转换为word";
                                    }
                                    else if (n < 150)
                                    {
                                        msg = "正在生成pdf";
                                    }
                                    else if (n <= nCountByPage)
                                    {
                                        msg = "正在上传";
                                    }
                                    else
                                    {
                                        msg = "上传完毕";
                                    }
                                    break;
                                case -1: //获取提示                           
                                    break;
                                case -2: //接收异常信息
                                    break;
                            }
                            return msg;
                        };
                    // MakePdfState carries the Word source, the PDF destination and this form, and
                    // its Run method is the work the progress dialog executes.
                    frmProgress.Work = new MakePdfState { strDstWord = fInfo.FullName, strDstPdf = strDst, form = this }.Run;
                    result = frmProgress.ShowDialog();
                    switch (result)
                    {
                        case DialogResult.OK:
                            MessageBox.Show("上传成功！");
                            break;
                        case DialogResult.Cancel:
                            MessageBox.Show("上传异常，因为:\n\n" + frmProgress.Exception);
                            break;
                        case DialogResult.Abort:
                            MessageBox.Show(@"用户终止");
                            break;
                    }
                    break;

            }
            BindTBFileTree();
            OnInitUpPage();
        }

        /// <summary>
        /// Maps a PDF name to an absolute path under TempDir. It uses the first item whose pdf
        /// attribute ends with the name and returns an empty string when no item matches.
        /// </summary>
        private string GetPdfSavePath(string strPdfName)
        {
            var nodesDownload = g_strXmlPrj.SelectNodes("lantenia/filetree/item[@pdf]");
            foreach (XmlNode nodeDownload in nodesDownload)
            {
                var up = XmlHelper.GetAttributeInnerTxt(nodeDownload, "up");
                var xpdf = XmlHelper.GetAttributeInnerTxt(nodeDownload, "xpdf");
                var pdf = XmlHelper.GetAttributeInnerTxt(nodeDownload, "pdf");
                var signpdf = XmlHelper.GetAttributeInnerTxt(nodeDownload, "signpdf");
                if (pdf.EndsWith(strPdfName))
                {
                    return Path.Combine(currentProject.TempDir, pdf);
                }
            }
            return string.Empty;
        }


        private void MarkWordApp()
        {
        }

        /// <summary>
        /// Any WINWORD process whose Id is not in g_ArrMarkWordApp counts as new. The name is
        /// compared again case-insensitively after the lookup by name.
        /// </summary>
        private bool HasNewWordApp()
        {
            var nCount = 0;
            var arrProcess = Process.GetProcessesByName("WINWORD");
            foreach (var process in arrProcess)
            {
                if (0 == string.Compare(process.ProcessName, "WINWORD", true))
                {
                    if (!g_ArrMarkWordApp.Contains(process.Id))
                    {
                        nCount++;
                    }
                }
            }
            return nCount > 0;
        }

        /// <summary>
        /// Kills every WINWORD process whose Id is not in g_ArrMarkWordApp. While that list is
        /// empty, this includes every running Word process.
        /// </summary>
        private void KillNewWordApp()
        {
            var arrProcess = Process.GetProcessesByName("WINWORD");
            foreach (var process in arrProcess)
            {
                if (0 == string.Compare(process.ProcessName, "WINWORD", true))
                {
                    if (!g_ArrMarkWordApp.Contains(process.Id))
                    {
                        process.Kill();
                    }
                }
            }
        }

        private void UnMarkWordApp()
        {
            g_ArrMarkWordApp.Clear();
        }

        /// <summary>
        /// Polls up to 50 times, 40 ms apart (about two seconds), for new Word processes to go
        /// away. It then kills any that are still running, whether or not the wait ended early.
        /// </summary>
        private void WaitWordApp(string strWaitPlace)
        {
            var nCount = 0;
            for (nCount = 0; nCount < 50; ++nCount)
            {
                if (!HasNewWordApp())
                {
                    break;
                }
                Thread.Sleep(40);
            }
            KillNewWordApp();
        }

        private void OnBatPDF()
        {
            OnBatPDF(false);
        }

        /// <summary>
        /// Builds the batch queue. For every item with a pdf attribute, it adds the source Word
        /// path under g_strWebRoot, the Word copy under TempDir and the PDF destination under
        /// TempDir to the three lists at the same index. The timer then works through them.
        /// </summary>
        private void OnBatPDF(bool isSwbPdf)
        {
            try
            {
                MarkWordApp();
                g_ArrBatPDF_Xpdf.Clear();
                g_ArrBatPDF_XpdfDst.Clear();
                g_ArrBatPDF_PDF.Clear();
                var arrStructName = new ArrayList();
                var arrStructValue = new ArrayList();
                SplitSeralValue(SerialValueFromXml(), ref arrStructName, ref arrStructValue);
                var strPrj = currentProject.TempDir; 
                var nodesDownload = g_strXmlPrj.SelectNodes("lantenia/filetree/item[@pdf]");
                foreach (XmlNode nodeDownload in nodesDownload)
                {
                    // When building the merged set, the item with this name is left out of the
                    // queue.
                    if (isSwbPdf)
                    {
                        var name = "";
                        if (nodeDownload.Attributes["name"] != null)
                        {
                            name = nodeDownload.Attributes["name"].Value;

                        }
                        if (name == "投标函及投标函附录")
                        {
                            continue;
                        }
                    }


                    var strUp = XmlHelper.GetAttributeInnerTxt(nodeDownload, "up");
                    var strXpdf = XmlHelper.GetAttributeInnerTxt(nodeDownload, "xpdf");
                    var strPdf = XmlHelper.GetAttributeInnerTxt(nodeDownload, "pdf");
                    var strSignPdf = XmlHelper.GetAttributeInnerTxt(nodeDownload, "signpdf");
                    // The match must start after the first character, because IndexOf must be
                    // greater than 0. Items whose pdf contains this text are skipped unless the
                    // project counts as a joint bid.
                    if (strPdf.IndexOf("联合体协议书") > 0 && !IsLianhetiTB())
                    {
                        continue;
                    }
                    var strSrcWord = Path.Combine(g_strWebRoot, strXpdf);
                    // UpdateSrcWordPath can redirect the template path using the same name/value
                    // pairs that are later filled into the document.
                    strSrcWord = UpdateSrcWordPath(strSrcWord, arrStructName, arrStructValue);
                    var strDstWord = Path.Combine(strPrj, strXpdf);
                    var strDstSavePdf = Path.Combine(strPrj, strPdf);
                    g_ArrBatPDF_Xpdf.Add(strSrcWord);
                    g_ArrBatPDF_XpdfDst.Add(strDstWord);
                    g_ArrBatPDF_PDF.Add(strDstSavePdf);
                }
                // With nothing queued, the method returns without touching the flag or the timer.
                if (!(g_ArrBatPDF_PDF.Count > 0))
                    return;
                // The flag file is cleared so the first tick is not blocked by one left over from
                // an earlier run.
                ClearOnBatPDF_Flag();
                g_bBatSwbPdf = isSwbPdf;
                m_TimerPDF.Enabled = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("生成出错：" + e.Message);
            }
        }

        /// <summary>
        /// Handles one queue entry per timer tick. When the queue is empty, it ends the batch: it
        /// clears the flag and marks, stops the timer, merges the files if the batch was for the
        /// merged set, reloads the page and reports completion.
        /// </summary>
        private void OnBatPDF_Step()
        {
            if (!(g_ArrBatPDF_PDF.Count > 0))
            {
                ClearOnBatPDF_Flag();
                UnMarkWordApp();
                TopMost = false;
                m_TimerPDF.Enabled = false;
                if (g_bBatSwbPdf) { g_bBatSwbPdf = false; CombineSwbPdf(); }
                if (WebMain.Url != null) WebMain.Navigate(WebMain.Url.ToString());
                MessageBox.Show(this, @"PDF生成完毕", @"PDF生成完毕", MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
            }
            else
            {
                // The flag is written before any work. The progress dialog pumps messages, so
                // timer ticks keep arriving while it is open; the flag makes m_TimerPDF_Tick skip
                // them until this entry is finished.
                SetOnBatPDF_Flag();
                var strSrcWord = g_ArrBatPDF_Xpdf[0].ToString();
                if (File.Exists(strSrcWord))
                {
                    var strDstWord = g_ArrBatPDF_XpdfDst[0].ToString();
                    // A Word path with an extension is moved into TempDir\TBFile under its own
                    // file name. For example, TempDir\x\a.doc becomes TempDir\TBFile\a.doc.
                    if (Path.HasExtension(strDstWord))
                        strDstWord = currentProject.TempDir + "\\TBFile\\" + Path.GetFileName(strDstWord);
                    var strDstPdf = g_ArrBatPDF_PDF[0].ToString();
                    var arrStructName = new ArrayList();
                    var arrStructValue = new ArrayList();
                    SplitSeralValue(SerialValueFromXml(), ref arrStructName, ref arrStructValue);
                    // Word processes left from earlier work are waited on or killed before and
                    // after the template is filled.
                    WaitWordApp("");
                    Directory.CreateDirectory(Path.GetDirectoryName(strDstWord));
                    GalmeTec.GetTBFile(strSrcWord, strDstWord, ref arrStructName, ref arrStructValue);
                    WaitWordApp("");
                    if (g_bSaveAsPdf)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(strDstPdf));
                        // Returning here leaves the entry queued and the flag file in place, so
                        // later ticks do nothing until the flag is removed.
                        if (FileBLL.IsFileInUse(strDstWord))
                        {
                            MessageBox.Show("该文件被占用，请确认文件是否被打开！");
                            return;
                        }
                        var frmProgress = new FrmProgressBar();
                        frmProgress.Progress += (num, n, nCountByPage) =>
                            {
                                var msg = "";
                                switch (num)
                                {
                                    case 0://发送进度值
                                        msg = "正在生成PDF文件...";
                                        break;
                                    case -1: //获取提示                           
                                        break;
                                    case -2: //接收异常信息
                                        break;
                                }
                                return msg;
                            };
                        frmProgress.Work = new MakePdfState { strDstWord = strDstWord, strDstPdf = strDstPdf, form = this }.Run;
                        var result = frmProgress.ShowDialog();
                        switch (result)
                        {
                            case DialogResult.OK:
                                break;
                            case DialogResult.Cancel:
                                MessageBox.Show("处理异常，因为:\n\n" + frmProgress.Exception);
                                break;
                            case DialogResult.Abort:
                                MessageBox.Show(@"用户终止");
                                break;
                        }

                        // The entry is removed and the flag cleared whatever the dialog result, so
                        // the next tick moves on to the next file.
                        g_ArrBatPDF_Xpdf.RemoveAt(0);
                        g_ArrBatPDF_XpdfDst.RemoveAt(0);
                        g_ArrBatPDF_PDF.RemoveAt(0);
                        ClearOnBatPDF_Flag();
                    }
                    else
                    {
                        // The print path hands the Word file to the shell's print verb. The entry
                        // stays queued and the flag stays set until prn_OnFileSaved receives the
                        // printed file, dequeues the entry and clears the flag.
                        var p = new Process
                            {
                                StartInfo =
                                    {
                                        FileName = strDstWord,
                                        UseShellExecute = true,
                                        Verb = "print",
                                        WindowStyle = ProcessWindowStyle.Hidden
                                    }
                            };
                        p.Start();
                    }
                }
                else
                {
                    // A missing source Word file is dropped from the queue without producing
                    // anything.
                    g_ArrBatPDF_Xpdf.RemoveAt(0);
                    g_ArrBatPDF_XpdfDst.RemoveAt(0);
                    g_ArrBatPDF_PDF.RemoveAt(0);
                    ClearOnBatPDF_Flag();
                }

            }
        }

        /// <summary>
        /// Merges the PDFs under TempDir\BiaoShu1 into 商务标文件.pdf in the fixed order of
        /// arrBooksName. The first existing file is copied and given a level-1 outline entry; each
        /// later one is appended with its heading.
        /// </summary>
        private void CombineSwbPdf()
        {
            var dstCombinePdf = Path.Combine(currentProject.TempDir, @"BiaoShu1\商务标文件.pdf");
            if (File.Exists(dstCombinePdf))
            {
                File.Delete(dstCombinePdf);
            }
            // arrBooksName and arrBooksHead are parallel arrays of 19 entries each, where index i
            // of arrBooksHead is the outline heading for file i. Adding or reordering a name needs
            // the same change in the other array.
            string[] arrBooksName =
                    {
                        "授权委托书",
                        "法定代表人身份证明",
                        "联合体协议书",
                        "投标保函",
                        "投标人对合同的保留意见",
                        "投标报价表_固定费率",
                        "投标报价表_固定总价",
                        "监理费用报价分析表",
                        "投标人基本情况表",
                        "投标人财务资信表",
                        "业绩资料表" ,
                        "监理机构人员表",
                        "监理人员分工表",
                        "监理项目管理部组织结构图" ,
                        "主要项目人员情况表",
                        "监理人员统计表",
                        "拟投入的监理设施与设备表",
                        "信誉资料表",
                        "信誉资料附件"
                        };
            string[] arrBooksHead =
                    {
                        "2授权委托书",
                        "",
                        "联合体协议书",
                        "3投标保函",
                        "4投标人对合同的保留意见",
                        "5.投标报价表（固定费率）",
                        "5.投标报价表（固定总价）",
                        "",
                        "表1 投标人基本情况表",
                        "表2 投标人财务资信表",
                        "表3 监理业绩表" ,
                        "表4 监理项目部人员配备表",
                        "表5 监理项目管理部人员分工表",
                        "表6 监理项目管理部组织结构图" ,
                         "表7 主要项目人员情况表",
                        "表8 监理项目管理部人员情况统计表",
                        "表9 现场监理机构必备仪器设备表",
                        "信誉资料表",
                        "",
                      };
            for (var i = 0; i < arrBooksName.Length; ++i)
            {
                var pdf = Path.Combine(currentProject.TempDir, @"BiaoShu1\" + arrBooksName[i] + ".pdf");
                // Files that do not exist are skipped, so the merged file holds only the parts
                // that were generated.
                if (File.Exists(pdf))
                {
                    if (!File.Exists(dstCombinePdf))
                    {
                        File.Copy(pdf, dstCombinePdf);
                        PDFHelper.AddPdfOutline(dstCombinePdf, arrBooksHead[i], 1);
                    }
                    else
                    {
                        PDFHelper.CombinePDF(dstCombinePdf, pdf, arrBooksHead[i]);
                    }

                }

            }
        }
        /// <summary>
        /// Only the file's existence matters to the batch; the timestamp text is never read here.
        /// </summary>
        private void SetOnBatPDF_Flag()
        {
            var strOnBatPDF_Flag = Path.Combine(currentProject.TempDir, "OnBatPDF.txt");
            File.WriteAllText(strOnBatPDF_Flag,
                              "OnBatPDF   ---  " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        private void ClearOnBatPDF_Flag()
        {
            var strOnBatPDF_Flag = Path.Combine(currentProject.TempDir, "OnBatPDF.txt");
            if (File.Exists(strOnBatPDF_Flag))
                File.Delete(strOnBatPDF_Flag);
        }

        /// <summary>
        /// The flag file acts as a lock: a tick starts a step only when no step is already running
        /// or waiting for printed output.
        /// </summary>
        private void m_TimerPDF_Tick(object sender, EventArgs e)
        {
            if (!ExistOnBatPDF_Flag())
                OnBatPDF_Step();
        }

        private bool ExistOnBatPDF_Flag()
        {
            var strOnBatPDF_Flag = Path.Combine(currentProject.TempDir, "OnBatPDF.txt");
            return File.Exists(strOnBatPDF_Flag);
        }

        /// <summary>
        /// Generates one PDF by name. A name containing 商务标文件.pdf starts the batch for the merged
        /// set instead.
        /// </summary>
        private void OnMakePDF(string strPdfName)
        {
            if (strPdfName.IndexOf("商务标文件.pdf") >= 0)
            {
                OnBatPDF(true);
                return;
            }

            var nodesDownload = g_strXmlPrj.SelectNodes("lantenia/filetree/item[@pdf]");
            XmlNode nodePdf = null;
            foreach (XmlNode nodeDownload in nodesDownload)
            {
                var strPdf = XmlHelper.GetAttributeInnerTxt(nodeDownload, "pdf");
                if (strPdf.EndsWith(strPdfName))
                {
                    nodePdf = nodeDownload;
                    break;
                }
            }
            // No item has a pdf attribute ending with the name, so nothing is generated.
            if (null == nodePdf)
                return;
            var strSrcWord = XmlHelper.GetAttributeInnerTxt(nodePdf, "xpdf");
            var strPrj = currentProject.TempDir;
            // The Word copy always goes into TempDir\TBFile under the template's file name, and
            // any old copy is deleted first.
            var strDstWord = Path.Combine(strPrj, @"TBFile\" + Path.GetFileName(strSrcWord));
            var strDstSavePdf = XmlHelper.GetAttributeInnerTxt(nodePdf, "pdf");
            var strSignPdf = XmlHelper.GetAttributeInnerTxt(nodePdf, "signpdf");
            var strSrcDocPath = Path.Combine(g_strWebRoot, strSrcWord);

            if (File.Exists(strDstWord))
                File.Delete(strDstWord);


            // The relative pdf attribute is kept before it is made absolute. prn_OnFileSaved
            // combines it with TempDir when a printed file arrives outside a batch.
            g_strMakingPDF = strDstSavePdf;
            if (!Directory.Exists(Path.GetDirectoryName(strDstWord)))
                Directory.CreateDirectory(Path.GetDirectoryName(strDstWord));
            strDstSavePdf = Path.Combine(strPrj, strDstSavePdf);
            // These names get no Word generation. A prepared file from the pdf_Empty directory is
            // copied in only if the target does not exist yet, and the joint-agreement file is
            // never copied.
            if (strDstSavePdf.IndexOf("联合体协议书.pdf") > 0 || strDstSavePdf.IndexOf("服务内容的详细说明.pdf") > 0 || strDstSavePdf.IndexOf("验收标准、技术资料.pdf") > 0 || strDstSavePdf.IndexOf("项目实施方案.pdf") > 0 || strDstSavePdf.IndexOf("服务承诺.pdf") > 0 || strDstSavePdf.IndexOf("供应商认为需要提供的其他技术资料.pdf") > 0 || strDstSavePdf.IndexOf("无重大违法记录的书面声明.pdf") > 0 || strDstSavePdf.IndexOf("合同条款.pdf") > 0 || strDstSavePdf.IndexOf("清单.pdf") > 0)
            {
                strSrcDocPath = Path.Combine(FileBLL.GetTBDstDir(), @"pdf_Empty\" + Path.GetFileName(strDstSavePdf));
                if (!File.Exists(strDstSavePdf))
                {
                    if (strSrcDocPath.IndexOf("联合体协议书") > 0)
                    {
                    }
                    else
                    {
                        if (File.Exists(strSrcDocPath))
                            File.Copy(strSrcDocPath, strDstSavePdf);
                    }
                }
                OnInitPdfPage();
                return;
            }
            var arrStructName = new ArrayList();
            var arrStructValue = new ArrayList();
            SplitSeralValue(SerialValueFromXml(), ref arrStructName, ref arrStructValue);

            strSrcDocPath = UpdateSrcWordPath(strSrcDocPath, arrStructName, arrStructValue);

            // Fills the template with the name/value pairs into the Word copy, which is then
            // either converted to PDF or printed depending on g_bSaveAsPdf.
            GalmeTec.GetTBFile(strSrcDocPath, strDstWord, ref arrStructName, ref arrStructValue);

            if (g_bSaveAsPdf)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(strDstSavePdf ?? ""));
                if (FileBLL.IsFileInUse(strDstWord))
                {
                    MessageBox.Show("该文件被占用，请确认文件是否被打开！");
                    return;
                }
                var frmProgress = new FrmProgressBar();
                frmProgress.Progress += (num, n, nCountByPage) =>
                    {
                        var msg = "";
                        switch (num)
                        {
                            case 0://发送进度值
                                msg = "正在生成PDF文件...";
                                break;
                            case -1: //获取提示                           
                                break;
                            case -2: //接收异常信息
                                break;
                        }
                        return msg;
                    };
                frmProgress.Work = new MakePdfState { strDstWord = strDstWord, strDstPdf = strDstSavePdf, form = this }.Run;
                var result = frmProgress.ShowDialog();
                switch (result)
                {
                    case DialogResult.OK:
                        MessageBox.Show("生成成功！");
                        break;
                    case DialogResult.Cancel:
                        MessageBox.Show("处理异常，因为:\n\n" + frmProgress.Exception);
                        break;
                    case DialogResult.Abort:
                        MessageBox.Show(@"用户终止");
                        break;
                }

                // Whatever the dialog result, a missing output file is reported before the PDF
                // page is refreshed.
                if (!File.Exists(strDstSavePdf))
                {
                    MessageBox.Show(this, "PDF未能生成。", "PDF未能生成!", MessageBoxButtons.OK,
                                  MessageBoxIcon.Information);
                }
                OnInitPdfPage();
            }
            else
            {
                // The printed output returns through prn_OnFileSaved, which writes it to the path
                // kept in g_strMakingPDF.
                var p = new Process
                {
                    StartInfo =
                    {
                        FileName = strDstWord,
                        UseShellExecute = true,
                        Verb = "print",
                        WindowStyle = ProcessWindowStyle.Hidden
                    }
                };
                p.Start();
            }

        }

        private bool ValidateUsbkey(bool isValidOldNo)
        {
            return true;
        }

        /// <summary>
        /// Opens the signing form on the project PDF. The pack-file sign state and the PDF page are
        /// updated only when the signed state changes.
        /// </summary>
        private void OnSignPDF(string strPdf)
        {
            var bSignChanged = false;

            if (string.IsNullOrEmpty(strPdf))
                return;
            strPdf = GetPdfSavePath(strPdf);
            if (!File.Exists(strPdf))
                return;
            if (!ValidateUsbkey(true)) return;
            var form = new FrmSign();
            form.TopMost = true;
            form.SetPdf(strPdf);
            form.ShowDialog(this);
            // Any signature in the form counts as signed. This is compared with the state stored
            // for the pack file, not with the PDF contents.
            var curSigned = form.GetSignCount() > 0;
            var oldSigned = IsPackFileSign(strPdf);
            if (curSigned != oldSigned)
            {
                // The PDF is added to the pack list before its sign state is set, so the state
                // always has an entry to attach to.
                if (!HasPackFile(strPdf))
                    AddPackFile(strPdf);
                SetPackFileSign(strPdf, curSigned);
                bSignChanged = true;
            }
            if (bSignChanged)
            {
                OnInitPdfPage();
            }

        }

      

        /// <summary>
        /// Shows an existing project PDF read-only. A name that cannot be resolved or a missing
        /// file does nothing.
        /// </summary>
        private void OnViewPDF(string strPdf)
        {
            if (string.IsNullOrEmpty(strPdf))
                return;
            var strPdfSavePath = GetPdfSavePath(strPdf);
            if (File.Exists(strPdfSavePath))
            {
                FrmSign form = new FrmSign();
                form.SetViewOnlyPdf(strPdfSavePath);
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Deletes the PDF and removes it from the pack list. The list is left unchanged if the
        /// file did not exist, and no page is refreshed here.
        /// </summary>
        private void OnDeletePDF(string strPdf)
        {
            if (string.IsNullOrEmpty(strPdf))
                return;
            var strPdfSavePath = GetPdfSavePath(strPdf);
            if (File.Exists(strPdfSavePath))
            {
                File.Delete(strPdfSavePath);
                RemovePackFile(strPdfSavePath);
            }
        }

        /// <summary>
        /// The current page's input is saved before leaving it, so edits are not lost.
        /// </summary>
        private void OnNavigate(string strUrl)
        {
            if (string.IsNullOrEmpty(strUrl))
                return;
            SaveHtmlInput();
            var strSrcHtml = FileBLL.GetTBDstUrlPath(strUrl);
            // PDF names open the up.html page instead. For example, "a.pdf?isUp=1" navigates to
            // up.html?nodeText=a&isUp=1, and the tree selection uses "a.pdf".
            if (strUrl.Contains(".pdf"))
            {
                var isUp = strUrl.Contains("?isUp=1");
                strUrl = strUrl.Replace("?isUp=1", "");
                strSrcHtml = FileBLL.GetTBDstUrlPath("up.html?nodeText=" + Path.GetFileNameWithoutExtension(strUrl));
                if (isUp)
                {
                    strSrcHtml += "&isUp=1";
                }
            }
            WebMain.Navigate(strSrcHtml);
            tbBll.SetSelectNode(tvwTBFile, strUrl);
        }

        /// <summary>
        /// Receives the file a print job produced. During a batch it becomes the PDF at the head of
        /// the queue, the entry is removed and the flag cleared so the next tick continues;
        /// otherwise it is written to TempDir plus g_strMakingPDF.
        /// </summary>
        private void prn_OnFileSaved(int JobID, string lpszFileName)
        {
            var arrStructName = new ArrayList();
            var arrStructValue = new ArrayList();
            SplitSeralValue(SerialValueFromXml(), ref arrStructName, ref arrStructValue);
            string strPdfFile;
            // Whether a batch is running is decided by the source list; the PDF list at the same
            // index supplies the destination.
            if (g_ArrBatPDF_Xpdf.Count > 0)
            {
                strPdfFile = g_ArrBatPDF_PDF[0].ToString();
                Directory.CreateDirectory(Path.GetDirectoryName(strPdfFile));
                // The output is copied byte for byte and then the temporary print file is deleted,
                // leaving only the project copy.
                File.WriteAllBytes(strPdfFile, File.ReadAllBytes(lpszFileName));
                File.Delete(lpszFileName);
                g_ArrBatPDF_Xpdf.RemoveAt(0);
                g_ArrBatPDF_XpdfDst.RemoveAt(0);
                g_ArrBatPDF_PDF.RemoveAt(0);
                // The short pause comes before the flag is cleared, so the next tick cannot start
                // straight after the file is written.
                Thread.Sleep(100);
                ClearOnBatPDF_Flag();
            }
            else
            {
                var strPrj = currentProject.TempDir;
                strPdfFile = Path.Combine(strPrj, g_strMakingPDF);

                Directory.CreateDirectory(Path.GetDirectoryName(strPdfFile));
                File.WriteAllBytes(strPdfFile, File.ReadAllBytes(lpszFileName));
                File.Delete(lpszFileName);

                // Outside a batch, the form is brought to the front and the current page is
                // reloaded to show the new PDF.
                WinAPI.SetForegroundWindow((int)Handle);
                WebMain.Navigate(WebMain.Url.ToString());
            }

        }

        /// <summary>
        /// Uses the document's second child node as the root, which is why it returns when there
        /// are fewer than two children. It writes a new guid or the current time into attributes
        /// that are missing and copies both onto currentProject.
        /// </summary>
        private void FixGuidAndCreateTime()
        {
            if (!g_strXmlPrj.HasChildNodes)
                return;
            if (g_strXmlPrj.ChildNodes.Count < 2)
                return;
            var rootItem = g_strXmlPrj.ChildNodes[1];
            var guid = XmlHelper.GetAttributeInnerTxt(rootItem, "guid");
            var createtime = XmlHelper.GetAttributeInnerTxt(rootItem, "createtime");
            if (string.IsNullOrEmpty(guid))
            {
                guid = Guid.NewGuid().ToString();
                XmlHelper.SetAttributeInnerTxt(rootItem, "guid", guid);
            }
            if (string.IsNullOrEmpty(createtime))
            {
                createtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                XmlHelper.SetAttributeInnerTxt(rootItem, "createtime", createtime);
            }
            // The model guid is set only when empty, in uppercase "N" form:
            // "0f8fad5b-d9cb-469f-a165-70867728950e" becomes "0F8FAD5BD9CB469FA16570867728950E". A
            // guid attribute that is not a valid Guid makes the constructor throw.
            if (string.IsNullOrEmpty(currentProject.strGuid))
                currentProject.strGuid = new Guid(guid).ToString("N").ToUpper();
            // The creation time is parsed with Convert.ToDateTime, so the stored text must follow
            // a format the current culture can read. Values written here use yyyy-MM-dd HH:mm:ss.
            if (!string.IsNullOrEmpty(createtime))
                currentProject.CreateTime = Convert.ToDateTime(createtime);
        }

    }
}
