/*
 * Handles the bid form's ribbon buttons, left navigation bar and timers: checking every page,
 * importing a Q&A (答疑) file, exporting tender and bid PDFs or generated bid files, counting down
 * to bid opening and popping save reminders. Project data comes from two sources, the project XML
 * in g_strXmlPrj (file tree items, skip rules) and the name/value pairs that SerialValueFromXml
 * produces and SplitSeralValue splits into two index-aligned ArrayLists. Validation results travel
 * in five parallel ArrayLists, one entry per row in each list. Pages are shown in WebMain, either
 * directly or through OnNavigate. The accordion handlers share the fields curName and curState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using ZBTools.Model;
using ZBTools.BLL;
using System.Xml;
using System.Security.Cryptography;
using System.Diagnostics;
using HtmlEngine;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;
using System.Media;
using System.Xml.Xsl;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars;
using DevExpress.XtraNavBar;

namespace ZBTools
{
    public partial class TBFrm : RibbonForm
    {
        #region 对外接口
        // 返回所有校验错误和警示信息
        public void ValidateAllPage(ref ArrayList ArrName, ref ArrayList ArrUrl, ref ArrayList ArrError, ref ArrayList ArrType, ref ArrayList ArrContent, bool isValidPDF)
        {
            // Runs before any values are read, so whatever SaveHtmlInput persists is already part
            // of the pairs checked below.
            SaveHtmlInput();
            ArrayList arrXmlName = new ArrayList();
            ArrayList arrXmlValue = new ArrayList();
            // After the split, arrXmlName[i] pairs with arrXmlValue[i]; GetValueByDisplayName and
            // the HTML checks depend on that alignment.
            SplitSeralValue(SerialValueFromXml(), ref arrXmlName, ref arrXmlValue);

            // 获取需要跳过检测的控制信息
            ArrayList alSkip = GetSkipValidate(ref arrXmlName, ref arrXmlValue);

            // 验证web页面
            string strAppDir = Path.GetDirectoryName(Application.ExecutablePath);
            // Page paths are built as this folder plus a backslash plus each item's url attribute.
            string strDest = Path.Combine(strAppDir, "wwwroot\\jl\\tb");

            // Items missing either attribute are skipped at the next check, and items where either
            // attribute is empty are skipped at the one after.
            XmlNodeList webNodes = g_strXmlPrj.SelectNodes("lantenia/filetree/item");
            foreach (XmlNode webNode in webNodes)
            {
                if (webNode.Attributes["name"] == null ||
                    webNode.Attributes["url"] == null)
                    continue;

                string strName = webNode.Attributes["name"].InnerText;
                string strUrl = webNode.Attributes["url"].InnerText;

                if (string.IsNullOrEmpty(strName) || string.IsNullOrEmpty(strUrl)) continue;

                // 1正式错误
                string[] strErrors = HtmlErrorCheck.GetHtmlError(strDest + "\\" + strUrl, arrXmlName, arrXmlValue, alSkip);
                // A page adds one row per severity, holding the number of hits as a string, so a
                // page with 3 empty required items adds ("name", "url", "3", "错误", message); one
                // page can add both an error row and a warning row.
                if (strErrors.Length > 0)
                {
                    ArrName.Add(strName);
                    ArrUrl.Add(strUrl);
                    ArrError.Add(strErrors.Length.ToString());
                    ArrType.Add("错误");
                    ArrContent.Add("【必填项】未填写！");
                }

                // Optional items that are empty produce a warning row, which does not block
                // generation in NavBarGenTB_LinkClicked.
                string[] strWeakErrors = HtmlErrorCheck.GetHtmlWeakError(strDest + "\\" + strUrl, arrXmlName, arrXmlValue, alSkip);
                if (strWeakErrors.Length > 0)
                {
                    ArrName.Add(strName);
                    ArrUrl.Add(strUrl);
                    ArrError.Add(strWeakErrors.Length.ToString());
                    ArrType.Add("警告");
                    ArrContent.Add("【非必填项】未填写！");
                }
            }
            ArrayList zbNameArr = new ArrayList();
            ArrayList zbValueArr = new ArrayList();
            // A separate pair of lists is built for ValidateCustomPage, and its rows go into
            // separate lists first.
            SplitSeralValue(SerialValueFromXml(), ref zbNameArr, ref zbValueArr);
            var ArrName1 = new ArrayList();
            var ArrUrl1 = new ArrayList();
            var ArrError1 = new ArrayList();
            var ArrType1 = new ArrayList();
            var ArrContent1 = new ArrayList();
            tbBll.ValidateCustomPage(currentProject, zbNameArr, zbValueArr, ref ArrName1, ref ArrUrl1, ref ArrError1, ref ArrType1, ref ArrContent1, isValidPDF, axPDF);
            // The custom rows are appended after all HTML page rows, each list in the same order,
            // so rows stay aligned as long as ValidateCustomPage fills its five lists together.
            if (ArrName1.Count > 0)
            {
                ArrName.AddRange(ArrName1);
                ArrUrl.AddRange(ArrUrl1);
                ArrError.AddRange(ArrError1);
                ArrType.AddRange(ArrType1);
                ArrContent.AddRange(ArrContent1);
            }
        }

        /// <summary>
        /// Each skipvalidate/item holds a field name and a value; when the project's current value
        /// for that field compares equal, the name attribute of every child item is added. Example:
        /// a rule with name X and value "0" and children A and B yields [A, B] only while X is "0".
        /// The same name can be added more than once.
        /// </summary>
        private ArrayList GetSkipValidate(ref ArrayList arrXmlName, ref ArrayList arrXmlValue)
        {
            ArrayList alSkip = new ArrayList();
            XmlNodeList ctrlNodes = g_strXmlPrj.SelectNodes("lantenia/skipvalidate/item");

            // With no rules, an empty list is returned, so nothing is skipped.
            if (ctrlNodes.Count <= 0) return alSkip;

            foreach (XmlNode node in ctrlNodes)
            {
                string displayName = XmlTools.XmlHelper.GetAttributeInnerTxt(node, "name");
                string displayValue = XmlTools.XmlHelper.GetAttributeInnerTxt(node, "value");

                // A field that is not found yields string.Empty, so a rule whose value is empty
                // matches a field that is absent.
                string requiredValue = GetValueByDisplayName( displayName, ref arrXmlName, ref arrXmlValue );
                if ( 0 == displayValue.CompareTo(requiredValue))
                {
                    XmlNodeList skipItems = node.SelectNodes("item");
                    foreach (XmlNode item in skipItems)
                    {
                        alSkip.Add(XmlTools.XmlHelper.GetAttributeInnerTxt(item, "name"));
                    }
                }
            }
            return alSkip;
        }

        /// <summary>
        /// Linear search where the first name that compares equal wins. CompareTo is a
        /// culture-sensitive comparison. strDisplayName must not be null, and arrXmlValue must be
        /// at least as long as arrXmlName. Returns string.Empty when there is no match.
        /// </summary>
        private string GetValueByDisplayName(string strDisplayName, ref ArrayList arrXmlName, ref ArrayList arrXmlValue)
        {
            for (int i = 0; i < arrXmlName.Count; i++)
            {
                if(0 ==  strDisplayName.CompareTo(arrXmlName[i].ToString())) return arrXmlValue[i].ToString();
            }
            return string.Empty;
        }

        public void SetTopMost(bool bTop)
        {
            this.TopMost = bTop;
        }
        #endregion

        /// <summary>
        /// Delegates entirely to OnInitPdfPage.
        /// </summary>
        private void AjaxUpdatePage()
        {
            OnInitPdfPage();
        }

        /// <summary>
        /// Saves input, raises g_bValidate and shows the page. A URL containing ".pdf" goes instead
        /// to up.html with the file name minus its extension, so "授权委托书.pdf" becomes
        /// up.html?nodeText=授权委托书. The tree node is then selected by the original URL. The Contains
        /// test is case-sensitive.
        /// </summary>
        public void OnValidatePage(string strUrl)
        {
            SaveHtmlInput();
            g_bValidate = true;
            string strDest = FileBLL.GetTBDstUrlPath(strUrl);
            if (strUrl.Contains(".pdf"))
            {
                strDest = FileBLL.GetTBDstUrlPath(@"up.html?nodeText=" + Path.GetFileNameWithoutExtension(strUrl));
            }
            WebMain.Navigate(strDest);
            tbBll.SetSelectNode(tvwTBFile, strUrl);
        }

        /// <summary>
        /// Imports a single .JNCF file. The form fields zbNameArr and zbValueArr, not locals, are
        /// refreshed and passed by ref to loadDYFile, and after a successful load every pair they
        /// hold is written back with SetValueByDisplayName.
        /// </summary>
        private void bDayi_ItemClick(object sender, ItemClickEventArgs e)
        {
            openDlg.Title = "请选择答疑文件";
            openDlg.Filter = "答疑文件(*.JNCF)|*.JNCF";
            openDlg.Multiselect = false;
            if (DialogResult.OK != openDlg.ShowDialog()) return;

            string filePath = openDlg.FileName;
            if (filePath.Length > 0)
            {
                zbNameArr = new ArrayList();
                zbValueArr = new ArrayList();
                SplitSeralValue(SerialValueFromXml(), ref zbNameArr, ref zbValueArr);

                // 解压答疑文件到工程答疑文件目录下
                string strMsg = "";
                bool bLoaded = tbBll.loadDYFile(currentProject.TempDir, filePath, ref zbNameArr, ref zbValueArr, ref strMsg);
                // On failure, the copy under TempDir\ZBFile with the same file name is deleted, so
                // the next import attempt does not find it there; any message from loadDYFile is
                // shown on its own line above the fixed text.
                if (!bLoaded)
                {
                    string strDYCopy = Path.Combine(currentProject.TempDir, "ZBFile\\" + Path.GetFileName(filePath));
                    if (File.Exists(strDYCopy)) File.Delete(strDYCopy);
                    if (!string.IsNullOrEmpty(strMsg)) strMsg += Environment.NewLine;
                    MessageBox.Show(strMsg + "加载答疑文件失败，重新导入答疑文件！");
                }
                else
                {
                    // The project XML is saved to ProjectPath before the imported values are
                    // applied.
                    g_strXmlPrj.Save(currentProject.ProjectPath);
                    // 根据答疑文件更新本地工程文件
                    for (int i = 0; i < zbNameArr.Count; i++)
                    {
                        SetValueByDisplayName(zbNameArr[i].ToString(), zbValueArr[i].ToString());
                    }

                    // 解锁制单人
                    OnSetEditorUnlock();

                    // 删除联合体协议文件
                    string strJoin = CommonBLL.GetValue(zbNameArr, zbValueArr, "是否联合体投标");
                    // Anything other than exactly "1", including an empty or missing value,
                    // removes the joint agreement PDF.
                    if (strJoin != "1")
                    {
                        OnDeletePDF("联合体协议书.pdf");
                    }
                    
                    InitTBFileTree();

                    // 导入完成后查看答疑文件
                    navBarGroupZB.Expanded = true;
                    // Each link whose caption contains 答疑 opens its PDF, whose path is in
                    // Item.Tag, in a modal viewer one after another; each viewer is disposed
                    // before the next opens.
                    for (int i = 0; i < navBarGroupZB.ItemLinks.Count; i++)
                    {
                        if (navBarGroupZB.ItemLinks[i].Caption.IndexOf("答疑") < 0) continue;

                        string strPath = navBarGroupZB.ItemLinks[i].Item.Tag.ToString();
                        FrmSign fs = new FrmSign();
                        fs.SetViewOnlyPdf(strPath);
                        fs.ShowDialog(this);
                        fs.Dispose();
                    }
                }
            }
        }

        private void btnGetCA_ItemClick(object sender, ItemClickEventArgs e)
        {
            // An empty operator number from the CA key stops here with a prompt; otherwise FrmCA
            // opens without blocking the form.
            string strCANO = UsbKeyBLL.GetSelCertOperNo(CommonBLL.KeyType.CA锁);
            if (string.IsNullOrEmpty(strCANO))
            {
                MessageBox.Show("请先插入加密锁！");
                return;
            }

            FrmCA fca = new FrmCA();
            fca.Show();
        }

        /// <summary>
        /// Copies tender PDFs listed in TempDir\ZBFile\PBZB.xml into a folder the user picks. The
        /// ZBFile entry with TenderLx=1 is required, and without it the export stops; the
        /// TenderLx=8 entry is optional.
        /// </summary>
        private void btnExport_ItemClick(object sender, ItemClickEventArgs e)
        {
            saveDlg.Filter = "PDF文件(*.pdf)|*.pdf";
            if (DialogResult.OK != folderDialog.ShowDialog()) return;
            string strSavePath = folderDialog.SelectedPath;

            XmlDocument doc = new XmlDocument();
            doc.Load(currentProject.TempDir + "\\ZBFile\\PBZB.xml");
            XmlNode root = doc.DocumentElement;

            if (root == null)
            {
                MessageBox.Show("导出失败！");
                return;
            }
            // 招标文件——正本PDF
            XmlNode zhengben = root.SelectSingleNode("BiaoShu/ZBFileTender/ZBFile[@TenderLx=1]");
            if(zhengben == null){
                MessageBox.Show("导出失败！");
                return;
            }
            // The destination keeps the TenderName attribute as the file name, and an existing
            // file of that name is deleted first because File.Copy without overwrite throws when
            // the target exists.
            string strNewSavePath = strSavePath + "\\" + zhengben.Attributes["TenderName"].Value;
            if (File.Exists(strNewSavePath)) File.Delete(strNewSavePath);

            string strSrcPath = Path.Combine(currentProject.TempDir, "ZBFile\\"+zhengben.Attributes["TenderName"].Value);
            File.Copy(strSrcPath, strNewSavePath);

            // 答疑说明文件PDF
            XmlNode dayiPDF = root.SelectSingleNode("BiaoShu/ZBFileTender/ZBFile[@TenderLx=8]");
            if(dayiPDF != null){
                strNewSavePath = strSavePath + "\\" + dayiPDF.Attributes["TenderName"].Value;
                if (File.Exists(strNewSavePath)) File.Delete(strNewSavePath);
                
                strSrcPath = Path.Combine(currentProject.TempDir, "ZBFile\\" + dayiPDF.Attributes["TenderName"].Value);
                File.Copy(strSrcPath, strNewSavePath);
            }
            MessageBox.Show("导出PDF文件成功！");
        }

        private void btnDWG2PDF_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Starts DWG2PDF.exe from the application folder only if the file exists; otherwise an
            // information box is shown.
            String strExeApp = Path.Combine(Application.StartupPath, "DWG2PDF.exe");
            if (File.Exists(strExeApp)) Process.Start(strExeApp);
            else
                MessageBox.Show(this,
                    "DWG2PDF 工具未加载，请检查安装目录",
                        "工具未加载",
                            MessageBoxButtons.OK,
                                MessageBoxIcon.Information);  
        }

        private void bHelp_ItemClick(object sender, ItemClickEventArgs e)
        {
            string strDest = FileBLL.GetTBDstUrlPath("帮助.html");
            WebMain.Navigate(strDest);            
        }

        /// <summary>
        /// Each tick recomputes the bid-opening message through SetTBMsg.
        /// </summary>
        private void m_TimerMsg_Tick(object sender, EventArgs e)
        {
            SetTBMsg();
        }

        /// <summary>
        /// Hides the label when no project or project name is loaded. If 开标时间 is empty, the caption
        /// is left as it was.
        /// </summary>
        private void SetTBMsg()
        {
            if (currentProject == null ||
                string.IsNullOrEmpty(currentProject.ProjectName))
            {
                rbKaibiaoMsg.Visible = false;
                return;
            }
            rbKaibiaoMsg.Visible = true;

            ArrayList arrXmlName = new ArrayList();
            ArrayList arrXmlValue = new ArrayList();
            SplitSeralValue(SerialValueFromXml(), ref arrXmlName, ref arrXmlValue);

            string strEndTime = CommonBLL.GetValue(arrXmlName, arrXmlValue, "开标时间");
            if (!string.IsNullOrEmpty(strEndTime))
            {
                // Convert.ToDateTime parses with the current culture.
                DateTime dtEndTime = Convert.ToDateTime(strEndTime);
                if (dtEndTime < DateTime.Now)
                {
                    // 开标时间已经过了
                    lblDateMsg.Caption = "此项目已经开标，开标时间为：" + strEndTime;
                    // Once opening time has passed, the timer is stopped, so the caption stays
                    // fixed.
                    m_TimerMsg.Stop();
                }
                else 
                {
                    TimeSpan tspan = dtEndTime.Subtract(DateTime.Now);
                    // Seconds are dropped: an opening time 2 days, 3 hours and 30 minutes ahead
                    // shows "距离开标时间还有2天3小时30分钟".
                    lblDateMsg.Caption = "距离开标时间还有" + tspan.Days + "天" + tspan.Hours + "小时" + tspan.Minutes + "分钟";
                }
            }
        }

        private void btnFAQ_ItemClick(object sender, ItemClickEventArgs e)
        {
            string strDest = FileBLL.GetTBDstUrlPath("FAQ.html");
            WebMain.Navigate(strDest);            
        }

        /// <summary>
        /// strPdfNames is a '|'-separated list of PDF file names; each is resolved through
        /// GetPdfSavePath and copied into the chosen folder under the same name, replacing any
        /// existing file.
        /// </summary>
        private void ExportTbPDF(string strPdfNames)
        {
            saveDlg.Filter = "PDF文件(*.pdf)|*.pdf";

            if (DialogResult.OK != folderDialog.ShowDialog()) return;
            string strSavePath = folderDialog.SelectedPath;
            string strMsg = "";
            try
            {
                string[] strPath = strPdfNames.Split('|');
                if (strPath != null && strPath.Length > 0)
                {
                    int iCount = 0;
                    foreach (string p in strPath)
                    {
                        // 根据文件名称获取PDF文件路径
                        string strSavePdfName = GetPdfSavePath(p);
                        // Names that resolve to an empty path or to a missing file are skipped
                        // silently. With "a.pdf|b.pdf" where only b exists, one file is copied and
                        // success is reported.
                        if (string.IsNullOrEmpty(strSavePdfName) || !File.Exists(strSavePdfName)) continue;

                        string strNewSavePath = strSavePath + "\\" + p;
                        if (File.Exists(strNewSavePath))
                        {
                            File.Delete(strNewSavePath);
                        }
                        File.Copy(strSavePdfName, strNewSavePath);
                        iCount++;
                    }
                    // Zero copies is reported as a failure, as is any exception; files copied
                    // before an exception remain in the target folder.
                    if (iCount == 0)
                    {
                        strMsg = "未导出任何PDF文件！";
                    }
                }
            }
            catch (Exception exp)
            {
                strMsg = exp.Message;
            }
            if (!string.IsNullOrEmpty(strMsg))
            {
                MessageBox.Show("导出投标PDF文件失败！" + strMsg);
            }
            else
            {
                MessageBox.Show("导出投标PDF文件成功！");
            }
        }

        #region 栏目操作
        /// <summary>
        /// Left-clicking a group caption, but not its expand button, toggles that group and records
        /// its name and intended state in curName and curState; every other group is then
        /// collapsed, so at most one group stays open.
        /// </summary>
        private void navBarCtrl_Left_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                NavBarControl curCtrl = (NavBarControl)sender;
                NavBarHitInfo hitInfo = curCtrl.CalcHitInfo(new Point(e.X, e.Y));

                if (hitInfo.InGroupCaption && !hitInfo.InExpandButton)
                {
                    foreach (NavBarGroup ngp in navBarCtrl_Left.Groups)
                    {
                        if (hitInfo.Group.Name == ngp.Name)
                        {
                            curName = ngp.Name;
                            if (ngp.Expanded) curState = "collapse";
                            else curState = "expand";

                            ngp.Expanded = !ngp.Expanded;
                        }
                    }

                    foreach (NavBarGroup ngp in navBarCtrl_Left.Groups)
                    {
                        if (curName != ngp.Name)
                        {
                            ngp.Expanded = false;
                        }
                    }
                }
            }
        }

        private void navBarCtrl_Left_MouseMove(object sender, MouseEventArgs e)
        {
            NavBarControl curCtrl = (NavBarControl)sender;
            NavBarHitInfo hitInfo = curCtrl.CalcHitInfo(new Point(e.X, e.Y));

            // Shows a hand cursor over a group caption unless the pointer is on the group button.
            if (hitInfo.InGroupCaption && !hitInfo.InGroupButton)
                this.Cursor = Cursors.Hand;
            else
                this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// When the control collapses the group recorded in curName while curState is "expand", the
        /// group is reopened, keeping the state chosen in the MouseDown handler.
        /// </summary>
        private void navBarCtrl_Left_GroupCollapsed(object sender, NavBarGroupEventArgs e)
        {
            if (curName == e.Group.Name)
            {
                if (curState == "expand")
                    e.Group.Expanded = true;
            }
        }

        private void navBarCtrl_Left_GroupExpanded(object sender, NavBarGroupEventArgs e)
        {
            // Counterpart of the collapse handler: reverts an expansion of the recorded group when
            // the intent was "collapse".
            if (curName == e.Group.Name && curState == "collapse")
            {
                e.Group.Expanded = false;
            }
        }
        // 返回错误，导航错误检查界面
        private void CheckError_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            bool isValidPDF = false;  // 204-2018 相关错误校验；置为false不对该内容进行校验
            // bool.ToString yields "False", so the page gets error.html?isValidPDF=False, and
            // InitErrorHtml receives the same string.
            OnNavigate("error.html?isValidPDF=" + isValidPDF.ToString());

            InitErrorHtml(isValidPDF.ToString());
        }

        private void ZBBaseInfo_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            OnNavigate("招标文件基本信息.html");
        }

        /// <summary>
        /// Passes data to the loaded page: the JSON from TempDir\ZBFile goes into the value of
        /// g_Text_AcadTxt and the command name into g_Text_AcadCmd, and only then is the script
        /// function initdata invoked, so the page reads both values when it runs.
        /// </summary>
        private void InitZBBaseInfo() {
            ArrayList alName = new ArrayList();
            ArrayList alValue = new ArrayList();
            TBBLL tbBLL = new TBBLL();
            string strJson = tbBLL.GetZBBaseInfoJson(currentProject.TempDir + "\\ZBFile");

            g_Text_AcadTxt.SetAttribute("value", strJson);
            g_Text_AcadCmd.SetAttribute("value", "initdata");
            g_htmlDoc.InvokeScript("initdata");            
        }

        private void ViewPDF_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            // Item.Tag holds the full PDF path set when the link was built; the modal viewer opens
            // only if the file exists.
            string strPath = e.Link.Item.Tag.ToString();
            if (File.Exists(strPath))
            {
                FrmSign fs = new FrmSign();
                fs.SetViewOnlyPdf(strPath);
                fs.ShowDialog(this);
                fs.Dispose();
            }
            else
            {
                MessageBox.Show("文件不存在！");
            }           
        }

        private void navBarSignTBFile_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            // 生成投标登记文件
            GenTBFile(true);
        }

        // 用新的文件生成方式生成PDF文件
        private void NavBarGenTB_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            // 如果程序加密狗错误，就不授权，停止对文件的操作
            if (!ValidateUsbkey(true)) return;

            bool isValidPDF = true;  // 204-2018 相关错误校验；置为fasle不对该内容进行校验
            ArrayList ArrName = new ArrayList();
            ArrayList ArrUrl = new ArrayList();
            ArrayList ArrError = new ArrayList();
            ArrayList ArrType = new ArrayList();
            ArrayList ArrContent = new ArrayList();
            // Runs the full check with isValidPDF set to true.
            ValidateAllPage(ref ArrName, ref ArrUrl, ref ArrError, ref ArrType, ref ArrContent, isValidPDF);

            bool bIsError = false;
            // Only rows typed 错误 block generation; if only warnings are present, the generation
            // page still opens.
            for (int i = 0; i < ArrType.Count; i++)
            {
                if (ArrType[i].ToString() == "错误")
                {
                    bIsError = true;
                    break;
                }
            }
            if (bIsError && ArrName.Count>0)
            {                
                OnNavigate("error.html?isValidPDF=" + isValidPDF.ToString());
            }
            else OnNavigate("生成投标文件.html");            
        }

        /// <summary>
        /// Resets every link in every group to black, then marks the clicked link blue, so only one
        /// link is highlighted.
        /// </summary>
        private void navBarCtrl_Left_LinkClicked(object sender, NavBarLinkEventArgs e) {
            foreach (NavBarGroup grp in navBarCtrl_Left.Groups)
            {
                foreach (NavBarItemLink linkItem in grp.ItemLinks)
                {
                    if (linkItem.Item.Appearance.ForeColor != Color.Black)
                    {
                        linkItem.Item.Appearance.ForeColor = Color.Black;
                    }
                }
            }
            e.Link.Item.Appearance.ForeColor = Color.Blue;
        }
        #endregion





        private void ExportTBFile()
        {
            // The generated file sits next to the project file under the project name without its
            // extension, so project "A.prj" in folder D:\x expects D:\x\A.JDTF.
            string strDirTBFile = Path.Combine(Path.GetDirectoryName(currentProject.ProjectPath),
                            Path.GetFileNameWithoutExtension(currentProject.ProjectName) + ".JDTF");

            if (!File.Exists(strDirTBFile))
            {
                MessageBox.Show("未生成投标文件，请先生成投标文件！");
                return;
            }
            
            saveDlg.Filter = "文件(*.*)|*.*";
            if (DialogResult.OK != folderDialog.ShowDialog()) return;
            string strSavePath = folderDialog.SelectedPath;

            string strPrjName = Path.GetFileNameWithoutExtension(currentProject.ProjectName);
            string strPath1 = Path.Combine(Path.GetDirectoryName(currentProject.ProjectPath), strPrjName);
            string[] strArrExt = {".JDTF", ".nJDTF"};   // 投标文件加密xml格式和二进制格式 
            // The .JDTF file is checked above, but both extensions are copied here only if
            // present, each replacing a file of the same name in the chosen folder.
            foreach (string strExt in strArrExt)
            {
                strDirTBFile = strPath1 + strExt;
                if(!File.Exists(strDirTBFile)) continue;

                string strNewSavePath = Path.Combine(strSavePath, strPrjName + strExt);
                if (File.Exists(strNewSavePath)) File.Delete(strNewSavePath);
                File.Copy(strDirTBFile, strNewSavePath);
            }

            MessageBox.Show("导出已生成的投标文件成功！");
        }

        /// <summary>
        /// Copies every top-level PDF in TempDir\BiaoShu into a subfolder named dir under the
        /// chosen folder, creating it if needed and replacing files of the same name, then opens
        /// that subfolder in the shell. DirectoryInfo.GetFiles throws DirectoryNotFoundException if
        /// BiaoShu does not exist.
        /// </summary>
        private void ExportAllTBPDF(string dir)
        {
            string strPath = Path.Combine(currentProject.TempDir, "BiaoShu");
            DirectoryInfo Fdir = new DirectoryInfo(strPath);
            FileInfo[] files = Fdir.GetFiles("*.pdf");
            // When there are no PDFs, the user is told before any folder dialog appears.
            if (files == null || files.Length == 0)
            {
                MessageBox.Show("未找到PDF文件，请确认！");
                return;
            }

            saveDlg.Filter = "文件(*.*)|*.*";
            if (DialogResult.OK != folderDialog.ShowDialog()) return;
            string strDstDir = folderDialog.SelectedPath;
            strDstDir = Path.Combine(strDstDir, dir);
            if(!Directory.Exists(strDstDir))  Directory.CreateDirectory(strDstDir);
            
            foreach (FileInfo file in files)
            {
                string strNewSavePath = Path.Combine(strDstDir, file.Name);
                if (File.Exists(strNewSavePath)) File.Delete(strNewSavePath);
                File.Copy(file.FullName, strNewSavePath);
            }
            MessageBox.Show("导出投标PDF文件成功！");
            System.Diagnostics.Process.Start(strDstDir);
        }

        /// <summary>
        /// This handler and the ones after it each open one fixed page through OnNavigate.
        /// </summary>
        private void baseInfo_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            OnNavigate("基本信息.html");
        }

        private void ZizhiLevel_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            OnNavigate("企业资质.html");
        }

        private void xmZongjian_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            OnNavigate("项目总监.html");
        }

        private void xmJianli_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            OnNavigate("项目监理.html");
        }

        private void yejiInfo_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            OnNavigate("业绩资料.html");
        }

        private void huojiangInfo_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            OnNavigate("获奖情况.html");
        }

        private void QyXinyu_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            OnNavigate("企业信誉.html");
        }

        private void sheshiShebei_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            OnNavigate("设施设备.html");
        }

        /// <summary>
        /// Deletes each generated PDF in the list through OnDeletePDF and then sets 投标文件是否已生成 to
        /// "0", so the project is marked as having no generated bid file. It runs after a Q&amp;A
        /// file has loaded.
        /// </summary>
        private void OnSetEditorUnlock()
        {
            // 删除生成的文件
            string[] strUrls = {"投标函及投标函附录.pdf", "授权委托书.pdf", "法定代表人身份证明.pdf",   //企业公共资料
                            "投标保函.pdf", "投标人对合同的保留意见.pdf",
                            "投标报价表_固定费率.pdf", "投标报价表_固定总价.pdf",   // 项目公共资料 
                            "监理费用报价分析表.pdf",   // 监理费用表1
                            "投标人基本情况表.pdf", "投标人财务资信表.pdf",
                            "业绩资料表.pdf", "监理机构人员表.pdf",
                            "监理人员分工表.pdf", "主要项目人员情况表.pdf", "监理人员统计表.pdf",
                            "拟投入的监理设施与设备表.pdf", "信誉资料表.pdf",  // 监理大纲
                            "商务标文件.pdf"};

            foreach (string strUrl in strUrls)
            {
                OnDeletePDF(strUrl);
            }
            SetValueByDisplayName("投标文件是否已生成", "0");
        }

        /// <summary>
        /// Opens the folder that contains the file, not the file itself. A null, empty or missing
        /// path shows an error box, and File.Exists returns false for null or empty input.
        /// </summary>
        private void OnViewZBFile(string strFilePath)
        {
            bool bHasFile = true;
            if (string.IsNullOrEmpty(strFilePath)) bHasFile = false;
            if (!File.Exists(strFilePath)) bHasFile = false;
            if (bHasFile)
            {
                Process.Start(Path.GetDirectoryName(strFilePath));
            }
            else
            {
                MessageBox.Show(this, "文件不存在或已被移除！",
                    "错误",
                        MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
            }
        }

        private void navBarItemUpPlat_LinkClicked(object sender, NavBarLinkEventArgs e)
        {
            // Opens an external login page inside the embedded browser rather than an external
            // browser.
            WebMain.Navigate("http://ggzy.njzwfw.gov.cn/njhy/HuiYuanHomeIn/login_07.aspx");            
        }

        private void chkEnableRemind_EditValueChanged(object sender, EventArgs e)
        {
            // The setting is stored as the checkbox value's string form, and the reminder timer
            // follows it.
            ConfigAppSettings.SetValue("EnableTBSaveRemind", chkEnableRemind.EditValue.ToString());                
            if (bool.Parse(chkEnableRemind.EditValue.ToString()))
            {
                m_Timer_Remind.Enabled = true;
            }
            else
            {
                m_Timer_Remind.Enabled = false;
            }
        }

        private void txtRemindTime_EditValueChanged(object sender, EventArgs e)
        {
            string remindTime = txtRemindTime.EditValue.ToString();

            // An empty value or one below 1 falls back to "15" minutes; int.Parse throws
            // FormatException on text that is not a number.
            if (string.IsNullOrEmpty(remindTime)) remindTime = "15";
            if (int.Parse(remindTime) < 1) remindTime = "15";
            ConfigAppSettings.SetValue("TBSaveRemindTime", remindTime);

            if (bool.Parse(chkEnableRemind.EditValue.ToString()))
            {
                // Minutes become milliseconds, so 15 gives 900000. The interval changes only while
                // reminders are enabled, but the setting is saved either way.
                m_Timer_Remind.Interval = int.Parse(remindTime) * 60 * 1000;
            }
        }

        private void m_Timer_Remind_Tick(object sender, EventArgs e)
        {
            // Disabling the timer during the popup and enabling it again restarts the count, so
            // the next reminder comes a full interval after this one.
            m_Timer_Remind.Enabled = false;
            DoSaveRemind();
            m_Timer_Remind.Enabled = true;
        }

        //保存提醒屏幕显示时间——估计5秒钟开始
        private void DoSaveRemind()
        {
            FrmRemind.ShowWay showWay = FrmRemind.ShowWay.Fade;
            Int32 showSpeed = 800;            //屏幕出现速度 
            Int32 standbyTime = 5000;         //屏幕等待时间 
            Int32 closeSpeed = 800;           //屏幕关闭速度   

            Int32 width = 305;                 //屏幕宽度 
            Int32 height = 180;                //屏幕高度  
            FrmRemind fDlg = new FrmRemind();
            // Shows a 305 by 180 fading popup with empty title and text: 800 ms to appear, 5000 ms
            // on screen and 800 ms to close.
            fDlg.Show("", "", showWay, width, height, showSpeed, standbyTime, closeSpeed);
        }

        private void btnQueryTB_ItemClick(object sender, ItemClickEventArgs e)
        {
            openDlg.Title = "打开投标文件";
            openDlg.Filter = "投标文件(*.nJDTF)|*.nJDTF";
            if (DialogResult.OK != openDlg.ShowDialog()) return;
            string openFileName = openDlg.FileName;
            
            // 复制到程序目录下
            string strPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), @"wwwrootx\jl\tb\temp\" + Guid.NewGuid().ToString());
            string strNewTBFile = Path.Combine(strPath, Path.GetFileNameWithoutExtension(openFileName) + ".rar");
            if (!Directory.Exists(strPath))
            {
                // 如果目标路径不存在,则创建目标路径
                Directory.CreateDirectory(strPath);
            }
            File.Copy(openFileName, strNewTBFile);
            // The .nJDTF file is copied with a .rar extension and extracted into the same folder,
            // and FrmTBDetail then reads TB.xml from that folder.
            CommonBLL.unZipFileBy7Z(strNewTBFile, strPath);

            FrmTBDetail frm = new FrmTBDetail(Path.Combine(strPath,"TB.xml"));
            frm.TopMost = true;
            frm.ShowDialog(this);
        }
    }
}
