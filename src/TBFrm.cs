/*
 * Main ribbon window of a bid-document tool. It hosts a WebBrowser whose pages talk to the form
 * through three hidden elements, ACAD_Btn, ACAD_Cmd and ACAD_Txt. Once a page finishes loading, a
 * timer hooks that page's button, writes serialized project data into ACAD_Txt and "initdata" into
 * ACAD_Cmd, then runs the page script OnNetDialog. When the page clicks the button,
 * HtmlAcadBtn_Click reads the command text and sends it to a project, PDF, key or navigation
 * action. Project state is held in currentProject and g_bProject; closing, exiting and starting a
 * new project ask whether to save and then remove the temporary project directory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using ICSharpCode.SharpZipLib.Zip;
using ZBTools.BLL;
using DevExpress.XtraEditors;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars;
using DevExpress.XtraNavBar;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using BurnCD;
using System.Collections;
using Microsoft.Win32;
using System.Reflection;
using XmlTools;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using ZBTools.Model;

namespace ZBTools
{
    /// <summary>
    /// 监理网上投标文件制作工具。主窗体类。
    /// </summary>

    public partial class TBFrm : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region 变量定义区
        /// <summary>
        /// 新建工程数
        /// </summary>
        private int g_nNewPrjCount = 0;

        /// <summary>
        /// HTML文档
        /// </summary>
        HtmlDocument g_htmlDoc = null;

        /// <summary>
        /// 页面命令按钮ACAD_Btn
        /// </summary>
        HtmlElement g_WebAcadBtn = null;

        /// <summary>
        /// ACAD命令文本框
        /// </summary>
        HtmlElement g_Text_AcadCmd = null;
        /// <summary>
        /// Companion hidden field that carries the command's argument, or the data payload going to
        /// the page; it is looked up again on every timer hook and every button click.
        /// </summary>
        HtmlElement g_Text_AcadTxt = null;

        /// <summary>
        /// 网站根目录
        /// </summary>
        private string g_strWebRoot = string.Empty;

        /// <summary>
        /// 定义ZBBaseInfo.XML，根据该XML可以动态加载Web内容
        /// </summary>
        internal XmlDocument g_strXmlPrj = new XmlDocument();

        /// <summary>
        /// 当前工程信息
        /// </summary>
        ProjectModel currentProject = new ProjectModel();

        /// <summary>
        /// 用于判断是否已经创建工程
        /// </summary>        
        private bool g_bProject = false;

        /// <summary>
        /// 当前正在制作PDF
        /// </summary>
        private string g_strMakingPDF = string.Empty;

        /// <summary>
        /// Business-layer helper; ClearTBData replaces it with a fresh instance when a new project
        /// is started.
        /// </summary>
        TBBLL tbBll = new TBBLL();
        /// <summary>
        /// Parallel name and value lists: the same index in arrName and arrValue forms one pair.
        /// Starter fills them through out parameters during the key update, and ClearTBData resets
        /// them.
        /// </summary>
        ArrayList arrName = new ArrayList();
        ArrayList arrValue = new ArrayList();

        /// <summary>
        /// ZBFileTender节点
        /// </summary>
        ArrayList zbNameArr = new ArrayList();

        /// <summary>
        /// ZBFileTender节点
        /// </summary>
        ArrayList zbValueArr = new ArrayList();

        /// <summary>
        /// 页面检查状态
        /// </summary>
        private bool g_bValidate = false;

        /// <summary>
        /// 是否输出为PDF
        /// </summary>
        private bool g_bSaveAsPdf = true;

        /// <summary>
        /// 已记下的Word进程（等待、结束新Word进程时不动它们）
        /// </summary>
        ArrayList g_ArrMarkWordApp = new ArrayList();

        // 批量创建文件时，文件格式转换为PDF使用XPDF的值
        ArrayList g_ArrBatPDF_Xpdf = new ArrayList();
        ArrayList g_ArrBatPDF_XpdfDst = new ArrayList();
        ArrayList g_ArrBatPDF_PDF = new ArrayList();

        /// <summary>
        /// 如果是直接通过"工具"-"退出"来退出程序，则不能再退出了。
        /// </summary>       
        private bool isCloseForm = false;

        #endregion

        /// <summary>
        /// 进度条窗口
        /// </summary>
        internal FrmProgressBar frmProgress = null;
        /// <summary>
        /// 进度条窗体执行结果
        /// </summary>
        DialogResult result = DialogResult.None;
        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 主窗体
        /// </summary>
        public TBFrm()
        {
            // The designer controls must exist before InitSkinGallery runs, because it adds items
            // to rgbSkins.Gallery.Groups[0] and Groups[1].
            InitializeComponent();
            // 初始化Skin菜单的图片
            InitSkinGallery();
        }

        /// <summary>
        /// Project file path given when the program starts from a double-clicked file; it stays
        /// empty for a normal start, and TBFrm_Load opens it only when it is non-empty.
        /// </summary>
        string g_strDbClickPrj = string.Empty;
        /// <summary>
        /// 双击YMTF打开主窗体
        /// </summary>
        /// <param name="strPrj">YMTF文件</param>
        public TBFrm(string strPrj)
        {
            InitializeComponent();
            // 初始化Skin菜单的图片
            InitSkinGallery();

            // Only stored here; TBFrm_Load opens it after the control state has been reset.
            g_strDbClickPrj = strPrj;
        }

        /// <summary>
        /// 初始化左侧菜单
        /// </summary>
        private void InitLeftMenu()
        {
            // Rebuilds the left "ZB" group from PBZB.xml in the project's temp folder, one link
            // per matching file entry.
            navBarCtrl_Left.Visible = true;
            #region 移除所有下级节点
            // Every link except the one at index 0 is removed, walking from the end so that the
            // remaining indices do not shift. With 4 links, indices 3, 2 and 1 are removed and
            // only link 0 is kept.
            if (navBarGroupZB.ItemLinks.Count > 1)
            {
                for (int nIdx = navBarGroupZB.ItemLinks.Count - 1; nIdx > 0; nIdx--)
                {
                    navBarGroupZB.ItemLinks.RemoveAt(nIdx);
                }
            }
            #endregion

            // Both the XML index and the files it lists are resolved under TempDir\ZBFile.
            string strTempDir = currentProject.TempDir + "\\ZBFile";

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, references inside the document to outside resources are not
            // fetched while it loads.
            xmlDoc.XmlResolver = null;
            // Load throws if PBZB.xml is missing or malformed; nothing in this method catches the
            // exception.
            xmlDoc.Load(strTempDir + "\\PBZB.xml");
            XmlNode root = xmlDoc.DocumentElement;

            // An empty document, or a query with no matches, leaves the group holding only its
            // first link.
            if (root == null) return;
            // Only ZBFile entries whose FileLx attribute equals 1 become links.
            XmlNodeList nodes = root.SelectNodes("BiaoShu/ZBFileTender/ZBFile[@FileLx=1]");
            if (nodes == null || nodes.Count == 0) return;
            foreach (XmlNode node in nodes)
            {
                // Each entry must carry both TenderName and FileName attributes; indexing a
                // missing attribute yields null, and reading its Value then throws.
                string strFilePath = Path.Combine(strTempDir, node.Attributes["TenderName"].Value);
                NavBarItem navBarItem = new NavBarItem(node.Attributes["FileName"].Value);
                // ViewPDF_LinkClicked reads the full file path back from Tag.
                navBarItem.Tag = strFilePath;
                navBarItem.LinkClicked += new NavBarLinkEventHandler(ViewPDF_LinkClicked);
                navBarGroupZB.ItemLinks.Add(navBarItem);
            }
        }

        /// <summary>
        /// 初始化左侧书签菜单
        /// </summary>
        private void InitTBFileTree()
        {
            // The left menu is built from PBZB.xml first, and the file tree is bound after it.
            InitLeftMenu();
            BindTBFileTree();
        }

        /// <summary>
        /// 绑定左侧导航栏
        /// </summary>
        private void BindTBFileTree()
        {
            // The tree uses the bundled XML template unless the project already has a project file
            // on disk.
            string strPath = FileBLL.GetTBXmlTemplatePath();
            if (!string.IsNullOrEmpty(currentProject.ProjectPath) && File.Exists(currentProject.ProjectPath))
            {
                strPath = currentProject.ProjectPath;
            }

            // Joint-bid status and the "投标报价表类型" display value decide which nodes the business
            // layer adds to both tvwTBFile and navBarGroupTBFile.
            bool bIsLHT = IsLianhetiTB();
            tbBll.BindTBFileTree(tvwTBFile, strPath, bIsLHT, GetDisplayValue("投标报价表类型"), navBarGroupTBFile, currentProject);
        }

        /// <summary>
        /// These three handlers work together: a node that gets expanded becomes selected,
        /// collapsing clears the selection, and selecting a node that has children expands it.
        /// </summary>
        private void tvwTBFile_AfterExpand(object sender, TreeViewEventArgs e)
        {
            ((TreeView)sender).SelectedNode = e.Node;
        }

        private void tvwTBFile_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            ((TreeView)sender).SelectedNode = null;
        }

        private void tvwTBFile_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Nodes.Count > 0)
            {
                e.Node.Expand();
            }
        }

        /// <summary>
        /// 刻录光盘事件
        /// </summary>
        private void bCD_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Burn flow: confirm with the user, pick a recorder, copy the project output files
            // into the shell's CD burning staging folder, then start the system burn.
            DialogResult dr;
            MessageBoxButtons messButton = MessageBoxButtons.OKCancel;
            dr = MessageBox.Show("确定要刻录光盘吗?", "刻录光盘", messButton);
            if (dr == DialogResult.OK)
            {
                IBurnCD burn = IBurnCD.CreateInstance();
                List<string> list = burn.GetRecorderList();
                // A null or empty recorder list stops the burn before any file is copied.
                if (null == list || list.Count == 0)
                {
                    MessageBox.Show("未找到可刻录的光盘，请确认光盘是否存在。");
                    return;
                }

                //设置可刻录的驱动程序
                List<IRecorder> recs = new List<IRecorder>();
                // strList and recs are filled in the same order, so a dialog index into strList
                // also selects the matching entry in recs.
                List<string> strList = new List<string>();
                IRecorder rec = null;
                foreach (string s in list)
                {
                    strList.Add(s);
                    recs.Add(burn.GetRecorder(s));
                }

                // 如果是多个刻录机则弹出刻录机选择框
                if (strList.Count > 1)
                {
                    // The selection dialog appears only when there is more than one recorder; if
                    // it is cancelled, rec stays null and the check below reports it.
                    selectDriver m_dlg = new selectDriver(strList);
                    //显示对话框，如果用户单击“确定”
                    if (m_dlg.ShowDialog() == DialogResult.OK)
                    {
                        rec = recs[m_dlg.driverIdx];
                    }
                }
                else
                {
                    // With exactly one recorder, it is used without asking.
                    rec = recs[0];
                }

                if (null == rec)
                {
                    MessageBox.Show("未找到可刻录的光盘，请确认光盘是否存在。");
                    return;
                }

                #region 刻录光盘
                StringBuilder strPath = new StringBuilder(1024);
                // A nonzero return from SHGetFolderPath is treated as failure; on success the
                // folder path is read from the 1024-character buffer.
                if ((SHGetFolderPath(IntPtr.Zero, CSIDL_CDBURN_AREA, IntPtr.Zero, 0, strPath)) != 0)
                {
                    MessageBox.Show("获取刻盘路径失败");
                }
                else
                {
                    #region 拷贝文件
                    // The .nJDTF file is named after ProjectName without its extension and placed
                    // in ProjectDir; it is required, and the burn aborts if it is absent.
                    string strNJDTF = Path.Combine(currentProject.ProjectDir, Path.GetFileNameWithoutExtension(currentProject.ProjectName) + ".nJDTF");
                    string strCopyFile = Path.Combine(strPath.ToString(), Path.GetFileName(strNJDTF));
                    if (!File.Exists(strNJDTF))
                    {
                        MessageBox.Show("获取非加密的投标文件失败！请确认已生成投标文件！");
                        return;
                    }
                    // File.Copy without the overwrite flag throws when the target exists, so any
                    // existing copy is deleted first. The same delete-then-copy pattern is used
                    // for every file below.
                    if (File.Exists(strCopyFile)) File.Delete(strCopyFile);
                    File.Copy(strNJDTF, strCopyFile);
                    // Unlike the .nJDTF file, the .YMTF file is optional: it is copied only when
                    // present.
                    string strYMTF = Path.Combine(currentProject.ProjectDir, Path.GetFileNameWithoutExtension(currentProject.ProjectName) + ".YMTF");
                    string strYMTFCopyFile = Path.Combine(strPath.ToString(), Path.GetFileName(strYMTF));
                    if (File.Exists(strYMTF))
                    {
                        if (File.Exists(strYMTFCopyFile)) File.Delete(strYMTFCopyFile);
                        File.Copy(strYMTF, strYMTFCopyFile);
                    }
                    // Every .JDZF and .JDCF file from TempDir\ZBFile is also staged for the disc.
                    string strZBPath = Path.Combine(currentProject.TempDir, "ZBFile");
                    DirectoryInfo dirInfo = new DirectoryInfo(strZBPath);
                    // 拷贝JDZF文件
                    FileInfo[] faFiles = dirInfo.GetFiles("*.JDZF");
                    if (null != faFiles && faFiles.Length > 0)
                    {
                        foreach (FileInfo fi in faFiles)
                        {
                            strCopyFile = Path.Combine(strPath.ToString(), fi.Name);
                            if (File.Exists(strCopyFile)) File.Delete(strCopyFile);
                            File.Copy(fi.FullName, strCopyFile);
                        }
                    }

                    // 拷贝JDCF文件
                    faFiles = dirInfo.GetFiles("*.JDCF");
                    if (null != faFiles && faFiles.Length > 0)
                    {
                        foreach (FileInfo fi in faFiles)
                        {
                            strCopyFile = Path.Combine(strPath.ToString(), fi.Name);
                            if (File.Exists(strCopyFile)) File.Delete(strCopyFile);
                            File.Copy(fi.FullName, strCopyFile);
                        }
                    }
                    #endregion

                    #region 刻录光盘

                    DirectoryInfo theFolder = new DirectoryInfo(strPath.ToString());
                    FileInfo[] theFilesInSrcFolder = theFolder.GetFiles();

                    // The check covers everything in the staging folder, including files that were
                    // already there before this copy.
                    if (theFilesInSrcFolder == null || theFilesInSrcFolder.Length == 0)
                    {
                        MessageBox.Show("未找到需要刻录的数据");
                        return;
                    }

                    // 使用操作系统自带的CD刻录接口
                    Guid guidCDBurn = new Guid("fbeb8a05-beee-4442-804e-409d6c4515e9");
                    Type tyCDBurn = Type.GetTypeFromCLSID(guidCDBurn);
                    if (null == tyCDBurn)
                    {
                        MessageBox.Show("该系统不支持光盘刻录");
                        return;
                    }
                    // If the type lookup or the activation fails, a message is shown and nothing
                    // is burned.
                    ICDBurn iCDBurn = (ICDBurn)Activator.CreateInstance(tyCDBurn);
                    if (null == iCDBurn)
                    {
                        MessageBox.Show("该系统的接口不支持光盘刻录");
                        return;
                    }

                    bool blnHas = false;
                    // HasRecordableDrive sets blnHas through its ref argument.
                    iCDBurn.HasRecordableDrive(ref blnHas);
                    if (blnHas)
                    {
                        // The drive letter is read into a 4-character buffer; Burn is then started
                        // with a zero window handle.
                        StringBuilder pbuf = new StringBuilder(4);
                        iCDBurn.GetRecorderDriveLetter(pbuf, 4);
                        iCDBurn.Burn(IntPtr.Zero);
                    }
                    else
                    {
                        MessageBox.Show("该光盘不能刻录");
                        return;
                    }
                    #endregion
                }
                #endregion
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        private void bExit_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Exit passes null event args, so the Cancel branch in TBFrm_FormClosing does not set
            // e.Cancel. If the user cancels, the form simply stays open because Close is never
            // called.
            TBFrm_FormClosing(sender, null);
        }

        /// <summary>
        /// A single shared SimpleButton is restyled with each skin to render that skin's preview
        /// images; afterwards the skin saved in settings, if there is one, is applied.
        /// </summary>
        private void InitSkinGallery()
        {
            SimpleButton button = new SimpleButton();
            foreach (SkinContainer skin in SkinManager.Default.Skins)
            {
                button.LookAndFeel.SetSkinStyle(skin.SkinName);

                GalleryItem item = new GalleryItem();
                int skinThemeG = 1;
                // Skins whose name contains "Office" go into gallery group 0, and all others into
                // group 1.
                if (skin.SkinName.IndexOf("Office") > -1) skinThemeG = 0;
                rgbSkins.Gallery.Groups[skinThemeG].Items.Add(item);

                item.Caption = skin.SkinName;
                // The small image is the inline preview, and the larger hover image is reused by
                // the drop-down gallery.
                item.Image = GetSkinImage(button, 32, 17, 2);
                item.HoverImage = GetSkinImage(button, 70, 36, 5);
                item.Caption = skin.SkinName;
                item.Hint = skin.SkinName;
            }

            string strSkinName = ConfigAppSettings.GetValue("TBSkinName");
            if (!string.IsNullOrEmpty(strSkinName))
                UserLookAndFeel.Default.SetSkinStyle(strSkinName);
        }

        /// <summary>
        /// Paints the skin's group panel and border over the whole bitmap, then draws a button
        /// inset by indent on every side.
        /// </summary>
        Bitmap GetSkinImage(SimpleButton button, int width, int height, int indent)
        {
            Bitmap res = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(res))
            {
                DevExpress.Utils.Drawing.StyleObjectInfoArgs args = new DevExpress.Utils.Drawing.StyleObjectInfoArgs(new DevExpress.Utils.Drawing.GraphicsCache(g));
                args.Bounds = new Rectangle(0, 0, width, height);
                button.LookAndFeel.Painter.GroupPanel.DrawObject(args);
                button.LookAndFeel.Painter.Border.DrawObject(args);
                // For 32x17 with indent 2, the button is drawn at (2,2) with size 28x13; for 70x36
                // with indent 5, it is drawn at (5,5) with size 60x26.
                args.Bounds = new Rectangle(indent, indent, width - indent * 2, height - indent * 2);
                button.LookAndFeel.Painter.Button.DrawObject(args);
            }
            return res;
        }

        private void rgbiSkins_Gallery_InitDropDownGallery(object sender, DevExpress.XtraBars.Ribbon.InplaceGalleryEventArgs e)
        {
        }

        private void rgbiSkins_Gallery_ItemClick(object sender, DevExpress.XtraBars.Ribbon.GalleryItemClickEventArgs e)
        {
        }

        private void rgbiFont_Gallery_ItemClick(object sender, GalleryItemClickEventArgs e)
        {
        }

        private void rgbiFontColor_Gallery_ItemClick(object sender, GalleryItemClickEventArgs e)
        {
        }

        private void gddFontColor_Gallery_CustomDrawItemImage(object sender, GalleryItemCustomDrawEventArgs e)
        {
        }

        /// <summary>
        /// The popup copies the ribbon gallery and shows the larger previews. It swaps each item's
        /// Image for its HoverImage and sets the image size to 70x36, the size the hover images
        /// were rendered at.
        /// </summary>
        private void rgbSkins_Gallery_InitDropDownGallery(object sender, DevExpress.XtraBars.Ribbon.InplaceGalleryEventArgs e)
        {
            e.PopupGallery.CreateFrom(rgbSkins.Gallery);
            e.PopupGallery.AllowFilter = false;
            e.PopupGallery.ShowItemText = true;
            e.PopupGallery.ShowGroupCaption = true;
            e.PopupGallery.AllowHoverImages = false;
            foreach (GalleryItemGroup group in e.PopupGallery.Groups)
                foreach (GalleryItem item in group.Items)
                    item.Image = item.HoverImage;
            e.PopupGallery.ColumnCount = 2;
            e.PopupGallery.ImageSize = new Size(70, 36);
        }

        /// <summary>
        /// The chosen skin is applied right away and saved under TBSkinName, so InitSkinGallery
        /// restores it on the next start.
        /// </summary>
        private void rgbSkins_Gallery_ItemClick(object sender, GalleryItemClickEventArgs e)
        {
            UserLookAndFeel.Default.SetSkinStyle(e.Item.Caption);
            ConfigAppSettings.SetValue("TBSkinName", e.Item.Caption);
        }

        private void OnPaintStyleClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The clicked item's Tag must hold a skin name; a null Tag throws here.
            defaultLookAndFeel1.LookAndFeel.SetSkinStyle(e.Item.Tag.ToString());
        }

        private void ribbonControl1_MouseHover(object sender, System.EventArgs e)
        {
            // A new Bitmap is created from a file under the web root on every hover, leave and
            // click, and the one it replaces is disposed. A missing file throws here.
            Bitmap img = new Bitmap(File.OpenRead(g_strWebRoot + "\\images\\appicon2.png"));
            if (pmAppMain.Ribbon.ApplicationIcon != null) pmAppMain.Ribbon.ApplicationIcon.Dispose();
            pmAppMain.Ribbon.ApplicationIcon = img;
        }

        private void ribbonControl1_MouseLeave(object sender, System.EventArgs e)
        {
            Bitmap img = new Bitmap(File.OpenRead(g_strWebRoot + "\\images\\appicon1.png"));
            if (pmAppMain.Ribbon.ApplicationIcon != null) pmAppMain.Ribbon.ApplicationIcon.Dispose();
            pmAppMain.Ribbon.ApplicationIcon = img;
        }

        private void ribbonControl1_ApplicationButtonClick(object sender, System.EventArgs e)
        {
            Bitmap img = new Bitmap(File.OpenRead(g_strWebRoot + "\\images\\appicon3.png"));
            if (pmAppMain.Ribbon.ApplicationIcon != null) pmAppMain.Ribbon.ApplicationIcon.Dispose();
            pmAppMain.Ribbon.ApplicationIcon = img;
        }

        #endregion

        #region Form 事件处理区

        /// <summary>
        /// 主窗体加载事件
        /// </summary>
        private void TBFrm_Load(object sender, EventArgs e)
        {
            // The version comes from the assembly metadata; the date shown is the last write time
            // of the assembly file.
            string strVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string buildDate = System.IO.File.GetLastWriteTime(GetType().Assembly.Location).ToString("yyyy年MM月dd日 HH时mm分");
            lblFooterMsg.Caption = string.Format("江苏益得-南京地铁监理网上投标文件制作工具 [版本号：{0}] [平台数据接口：4.0] [更新日期：{1}]" + " [联系手机：13800000000 13800000001  QQ：10000001 10000002]", strVer, buildDate);
            // 初始化控件
            ExHtml();

            // 设置界面上的控件状态
            this.SetControlState(false);

            /// 双击YMTF打开工程的时候
            if (!string.IsNullOrEmpty(g_strDbClickPrj))
            {
                // A project passed on the command line is opened only after the controls have been
                // reset to the no-project state.
                OnOpenProject(g_strDbClickPrj);
            }

            // 录入计算机信息
            CommonBLL.WriteApp();
            // 加载起始页
            string strHtmlPath = FileBLL.GetTBDstUrlPath("start.html");
            // Once the start page finishes loading, WebMain_DocumentCompleted enables the timer
            // that hooks the page.
            WebMain.Navigate(strHtmlPath);
        }

        /// <summary>
        /// 关闭工程
        /// </summary>
        private void bClosePrj_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Yes saves and then closes, No closes without saving, and Cancel returns and leaves
            // the project untouched. Both Yes and No reset the controls, hide rbKaibiaoMsg and
            // remove the temp directory.
            DialogResult dr = MessageBox.Show("是否保存当前工程？", "", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (DialogResult.No == dr)
            {
                this.SetControlState(false);
                rbKaibiaoMsg.Visible = false;
            }
            else if (DialogResult.Yes == dr)
            {
                // bSave_ItemClick is called directly with null arguments, so the save runs before
                // the controls are reset and the directory is removed.
                bSave_ItemClick(null, null);
                this.SetControlState(false);
                rbKaibiaoMsg.Visible = false;
            }
            else
            {
                return;
            }
            // 关闭工程，要清除临时文件夹
            this.RemoveProjectDir();

            // The title and the start page return to their no-project state.
            this.Text = "益得投标文件制作工具";
            // 加载起始页
            string strHtmlPath = FileBLL.GetTBDstUrlPath("start.html");
            WebMain.Navigate(strHtmlPath);
        }

        /// <summary>
        /// 关闭投标文件制作工具-要提示是否保存投标文件
        /// </summary>
        private void TBFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // isCloseForm guards against re-entry: this.Close() raises FormClosing again, and on
            // that second pass the flag is true, so neither branch runs and the close goes ahead.
            // Without an open project, the temp directory is removed without asking.
            if (!g_bProject && !isCloseForm)
            {
                RemoveProjectDir();
                isCloseForm = true;
                this.Close();
            }
            else if (!isCloseForm)
            {
                // With an open project, Yes saves before the directory is removed, and No discards
                // the changes.
                DialogResult dr = MessageBox.Show("是否保存当前工程？", "", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (DialogResult.No == dr)
                {
                    RemoveProjectDir();
                    isCloseForm = true;
                    this.Close();
                }
                else if (DialogResult.Yes == dr)
                {
                    bSave_ItemClick(null, null);
                    RemoveProjectDir();
                    isCloseForm = true;
                    this.Close();
                }
                else
                {
                    // e is null when the method is called from the Exit button; otherwise a Cancel
                    // answer stops the window from closing.
                    if (e != null)
                        e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// 更新企业资料库
        /// </summary>
        private void bUpdateLock_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Fetches the company data bound to the USB key: the key is checked, the service XML
            // is saved, the lock number is compared with the one stored before, and the data is
            // loaded on a background worker behind a progress dialog.
            try
            {
                // 检查usbkey
                if (!ValidateUsbkey(false)) return;
                // VaildateCertUnit returns the service XML through the out parameter; an empty
                // string skips saving it.
                string m_qyServiceXML = "";
                if (!tbBll.VaildateCertUnit(out m_qyServiceXML))
                {
                    MessageBox.Show("该加密锁没有招标服务类别的诚信库数据。请首先到诚信库中录入相关数据。");
                    return;
                }

                if (m_qyServiceXML != "")
                {
                    // The resolver is cleared before LoadXml, so references to outside resources
                    // inside the returned XML are not fetched.
                    XmlDataDocument xdd = new XmlDataDocument();
                    xdd.XmlResolver = null;
                    xdd.LoadXml(m_qyServiceXML);
                    //保存所获取的招标服务的文档
                    string strURLPath = Path.Combine(currentProject.TempDir + "\\TBFile", "WebService_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml");
                    xdd.Save(strURLPath);
                }

                /// 从XML数据文件中读取加密锁锁号，比对本次获取数据和前次获取数据是否同一个加密锁
                /// 否则提示操作者
                ArrayList arrName2 = new ArrayList();
                ArrayList arrValue2 = new ArrayList();
                // The values stored from the previous fetch are split into parallel name and value
                // lists, which the code below reads by name.
                SplitSeralValue(SerialValueFromXml(), ref arrName2, ref arrValue2);

                string m_certUnitOperNo = UsbKeyBLL.GetSelCertOperNo(CommonBLL.KeyType.CA锁);
                string strSerialValueFormXML = CommonBLL.GetValue(arrName2, arrValue2, "加密锁锁号");
                // The user is asked to confirm only when a lock number was stored before and it
                // differs from the currently selected key. An empty stored number, as on a first
                // fetch, skips the question.
                if (strSerialValueFormXML != "" && m_certUnitOperNo != strSerialValueFormXML)
                {
                    if (DialogResult.OK != MessageBox.Show(this, "当前加密锁与前一次获取诚信库的锁号不同，确定要重新获取吗？", "加密锁提醒!", MessageBoxButtons.OKCancel, MessageBoxIcon.Question)) return;
                }

                // 获得初始项目值
                string[] names = new string[] {"投标人基本情况表","资质等级表","监理人员表","业绩资料表", 
                                              "获奖情况表","信誉情况表","拟投入的设施与设备表"                    
                                              ,"投标人名称","投标人地址"
                                              ,"法定代表人姓名","开户银行"
                                              ,"银行账号","投标人Guid","加密锁锁号"};
                List<string> oldList = new List<string>();
                // oldValues lines up with names by index. Only "监理人员表" reads its old value under
                // the key "已选中监理人员表", while Starter still receives the original names.
                for (int j = 0; j < names.Length; j++)
                {
                    string strName = names[j];
                    if (strName == "监理人员表") strName = "已选中监理人员表";
                    oldList.Add(CommonBLL.GetValue(arrName2, arrValue2, strName));
                }
                string[] oldValues = oldList.ToArray();

                // A new progress form is created for each update and disposed once its dialog
                // result has been handled.
                frmProgress = new FrmProgressBar();

                // 防止线程已经启动了，又结束线程访问Form控件，报“线程间操作无效: 从不是创建控件的线程访问它”这个错误
                // 使用委托实现跨线程操作UI

                frmProgress.Callback = new FrmProgressBar.ProgressCallback((progressBar, label) =>
                {
                    // Starter assigns arrName, arrValue and g_strXmlPrj through out parameters, so
                    // these fields are replaced as soon as the callback runs.
                    Starter starter = new Starter(this, new ArrayList(names), out arrName, out arrValue, ref oldValues, out g_strXmlPrj);
                    // On a worker error, the dialog is closed with Abort on the UI thread through
                    // Invoke. The worker is then cancelled, both static StartEventArgs flags are
                    // cleared, and the error message is shown.
                    starter.functionEvent += (message, bFlag) =>
                    {
                        //线程执行过程中出现错误，弹出错误提示后直接关闭线程停止执行
                        frmProgress.Invoke(new MethodInvoker(() =>
                        {
                            //表示发生了异常，线程终止
                            progressBar.Value = 13;
                            frmProgress.DialogResult = DialogResult.Abort;
                            frmProgress.Close();
                        }));
                        frmProgress.background.CancelAsync();
                        StartEventArgs.runAsynFlagArgs = false;
                        StartEventArgs.successOrNotFlag = false;
                        MessageBox.Show(message + "\r\n" + "请检查后重试", "错误信息", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    };
                    // The data fetch runs on the progress form's BackgroundWorker; ShowDialog
                    // below blocks until the form sets its DialogResult.
                    frmProgress.background.RunWorkerAsync();//启动线程执行数据获取
                });
                // The error handler also closes the dialog with Abort, so a failed fetch shows its
                // error message followed by the Abort message below.
                result = frmProgress.ShowDialog();
                switch (result)
                {
                    case DialogResult.OK:
                        MessageBox.Show("已成功获取数字证书中的内容！");
                        // After a successful fetch, the current page is loaded again so that its
                        // data is refreshed.
                        if (WebMain.Url != null) WebMain.Navigate(this.WebMain.Url.ToString());//新开线程获取数据成功后、刷新页面
                        break;
                    case DialogResult.Cancel:
                        // Cancel is treated as an exception result; the text of
                        // frmProgress.Exception is shown to the user.
                        MessageBox.Show("获取数字证书异常，因为:\n\n" + frmProgress.Exception);
                        break;
                    case DialogResult.Abort:
                        MessageBox.Show("用户终止");
                        break;
                }
                frmProgress.Dispose();
            }
            catch (Exception err)
            {
                // Any exception thrown in this method, including those raised while the dialog is
                // running, ends here with its message.
                MessageBox.Show("更新企业资料库失败，请检查！错误内容：" + err.Message, "更新企业资料库", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// 左侧树点击事件
        /// </summary>
        private void tvwTBFile_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // 先保存当前网页数据
            SaveHtmlInput();

            // Input is saved before this check, but navigation happens only once the timer has
            // been enabled by a completed page load.
            if (!m_Timer.Enabled) return;
            // A node captioned "查看PDF" that has a non-empty Tag opens the PDF at that path instead
            // of navigating to a page.
            if (e.Node.Text == "查看PDF" && !string.IsNullOrEmpty(e.Node.Tag.ToString()))
            {
                OnViewPDF(e.Node.Tag.ToString());
                return;
            }
            // Any other non-empty Tag is the name of a page under the web root.
            if (!string.IsNullOrEmpty(e.Node.Tag.ToString()))
            {
                string Url = FileBLL.GetTBDstUrlPath(e.Node.Tag.ToString());
                WebMain.Navigate(Url);
                return;
            }

            // A node with an empty Tag is looked up in the file tree XML by its text; only nodes
            // whose up attribute equals "1" open the upload page, with the node text passed in the
            // query string.
            XmlNode node = GetFileTreeItem(e.Node.Text);
            string strIsUp = XmlHelper.GetAttributeInnerTxt(node, "up");
            if (0 == strIsUp.CompareTo("1"))    // 如果是升级的节点而且存在子节点
            {
                WebMain.Navigate(FileBLL.GetTBDstUrlPath("up.html?nodeText=" + e.Node.Text));
            }
        }

        /// <summary>
        /// 网页加载完成
        /// </summary>
        private void WebMain_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // DocumentCompleted also fires for frames, so only the top-level document, whose URL
            // matches WebMain.Url, is handled.
            if (e.Url.ToString() != WebMain.Url.ToString()) return;

            if (WebMain.ReadyState != WebBrowserReadyState.Complete) return;

            // The timer then keeps polling and hooks each newly loaded page's ACAD_Btn.
            m_Timer.Enabled = true;
        }
        #endregion

        #region 自定义方法
        /// <summary>
        /// 用户点击了网页中的命令按钮ACAD_Btn
        /// </summary>
        private void HtmlAcadBtn_Click(object sender, HtmlElementEventArgs Args)
        {
            // Reads the command and its argument from the page's hidden fields and runs the
            // matching action.
            g_htmlDoc = WebMain.Document;
            string url;
            url = g_htmlDoc.Url.ToString().ToLower();
            // URLs containing doc/mainfrm.aspx keep the top document; other mainfrm.aspx pages
            // keep their fields inside the "banner" frame, so that frame's document is used when
            // it exists.
            if (url.IndexOf("doc/mainfrm.aspx") > 0) { }    // 主界面不管
            else if (url.IndexOf("mainfrm.aspx") > 0)    // 判断所在的页面，在标题管理和正文管理中框架多了一层
            {
                if (null != g_htmlDoc.Window.Frames["banner"])
                    g_htmlDoc = g_htmlDoc.Window.Frames["banner"].Document;
            }

            g_Text_AcadCmd = g_htmlDoc.All["ACAD_Cmd"];
            g_Text_AcadTxt = g_htmlDoc.All["ACAD_Txt"];

            string strAcadCmd = string.Empty;
            string strAcadTxt = string.Empty;

            // A page missing either hidden field is ignored.
            if (null == g_Text_AcadTxt || null == g_Text_AcadCmd)
                return;

            strAcadCmd = g_Text_AcadCmd.GetAttribute("value");
            strAcadTxt = g_Text_AcadTxt.GetAttribute("value");

            // Commands are matched in lower case; an unknown command does nothing.
            switch (strAcadCmd.ToLower())
            {
                case "ondeleteproject":
                    //根据项目的Guid删除数据
                    bool isSuccess = tbBll.DeleteTBProjectSummary(strAcadTxt);
                    // Control state is changed only when the delete succeeds.
                    if (isSuccess) SetControlState(false, true);
                    break;
                case "ongenzbfile":
                case "ongenpbzb":
                    //生成投标文件
                    GenerateTBFile();
                    break;
                case "onopenproject":
                    OnOpenProject(strAcadTxt);
                    break;
                case "onmakepdf":
                    OnMakePDF(strAcadTxt);
                    break;
                case "onuppdf":
                    this.OnUpPDF(strAcadTxt);
                    break;
                case "onviewpdf":
                    this.OnViewPDF(strAcadTxt);
                    break;
                case "onsignpdf":
                    this.OnSignPDF(strAcadTxt);
                    break;
                case "ondeletepdf":
                    this.OnDeletePDF(strAcadTxt);
                    // After a PDF is deleted, the upload page is initialized again so that it
                    // reflects the removal.
                    this.OnInitUpPage();
                    break;
                case "onbatpdf":
                    this.OnBatPDF();
                    break;
                case "ongetusbkey":
                    // Ribbon handlers are reused with null event args; neither of them reads e.
                    bUpdateLock_ItemClick(this, null);
                    break;
                // 导航栏跳转事件
                case "onnavigate":
                    OnNavigate(strAcadTxt);
                    break;
                case "exporttbpdf":
                    ExportTbPDF(strAcadTxt);
                    break;
                case "exportalltbpdf":
                    ExportAllTBPDF(strAcadTxt);
                    break;
                case "onrecheck":
                    InitErrorHtml(strAcadTxt);
                    break;
                case "onshowmakepdf":
                    // This path requires a valid USB key and then skips the page validation step
                    // of GenTBFile.
                    if (ValidateUsbkey(true))
                    {
                        GenTBFile(false);
                    } 
                    break;
                // 重新检查
                case "onvalidatepage":
                    OnValidatePage(strAcadTxt);
                    break;
                // 招标基本信息
                case "ongetzbbaseinfo":
                    InitZBBaseInfo();
                    break;
                // 导出书签
                case "onexportzbfile":
                    this.ExportTBFile();
                    break;
                // 解除编辑
                case "onseteditorunlock":
                    OnSetEditorUnlock();
                    break;

                // 投标列表
                case "onviewzbfile":
                    OnViewZBFile(strAcadTxt);
                    break;
                // 碟片刻录
                case "burncd":
                    bCD_ItemClick(this, null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 定时检查当前页面
        /// </summary>
        private void m_Timer_Tick(object sender, EventArgs e)
        {
            // Runs on every tick but acts only when the page holds an ACAD_Btn element different
            // from the last one hooked. That way each page gets exactly one Click handler, even
            // though the timer keeps firing.
            g_htmlDoc = WebMain.Document;
            if (g_htmlDoc == null)
                return;
            string url;
            url = g_htmlDoc.Url.ToString().ToLower();

            // 统一获取页面ACAD_Btn
            HtmlElement objBtn = g_htmlDoc.All["ACAD_Btn"];

            // The element found is compared with g_WebAcadBtn, the button hooked last.
            if (null != objBtn && !(objBtn.Equals(g_WebAcadBtn)))
            {
                // 记录按钮
                g_WebAcadBtn = objBtn;
                // 捕获用户点击按钮事件
                objBtn.Click += new HtmlElementEventHandler(this.HtmlAcadBtn_Click);
                // 设置按钮值
                objBtn.SetAttribute("value", "ACAD_Btn_Catch");
                // 得到输出值
                g_Text_AcadCmd = g_htmlDoc.All["ACAD_Cmd"];
                g_Text_AcadTxt = g_htmlDoc.All["ACAD_Txt"];
                // 传入参数值 默认从XML文件中读取
                // 从XML文件取得数据，包括项目数据、企业数据、监理经验数据
                string strXmlData = SerialValueFromXml();

                // Data goes in before the command, and OnNetDialog is invoked last, so the page
                // script reads "initdata" together with its payload.
                g_Text_AcadTxt.SetAttribute("value", strXmlData);
                g_Text_AcadCmd.SetAttribute("value", "initdata");

                // 调用数据初始化
                g_htmlDoc.InvokeScript("OnNetDialog");

                // Every page except "招标文件基本信息.html" also gets its page-load handling here.
                if (g_htmlDoc.Url.ToString().IndexOf("招标文件基本信息.html") < 0)
                    OnUrlPageLoad(g_htmlDoc.Url.ToString());

                // g_bValidate is a one-shot flag: it is cleared before CheckData runs, so the
                // check runs only on the next page that gets hooked.
                if (g_bValidate)
                {
                    g_bValidate = false;
                    g_htmlDoc.InvokeScript("CheckData");
                }
            }
        }

        #endregion

        /// <summary>
        /// 生成投标文件
        /// </summary>
        public void GenTBFile(bool isValidate)
        {
            // Pending page input is saved before validating or previewing.
            SaveHtmlInput();
            if (isValidate)
            {
                // With validation requested, every page is checked; any entry collected in arrMe
                // sends the user to the error page instead of the preview.
                bool bSaveToPDF = false;
                ArrayList arrMe = new ArrayList();
                ArrayList arrTitle = new ArrayList();
                ArrayList arrChap = new ArrayList();
                ArrayList arrMisc = new ArrayList();
                ArrayList arrOther = new ArrayList();

                ValidateAllPage(ref arrMe, ref arrTitle, ref arrChap, ref arrMisc, ref arrOther, bSaveToPDF);
                if (arrMe.Count > 0)
                {
                    // bool.ToString gives "False", so the error page URL becomes
                    // error.html?isValidPDF=False.
                    OnNavigate("error.html?isValidPDF=" + bSaveToPDF.ToString());
                    return;
                }
            }

            // 加载预览网页
            string ssHtml = g_strWebRoot + "\\pdf.html";
            // The preview page is loaded straight from the web root folder.
            WebMain.Navigate(ssHtml);
        }
        /// <summary>
        /// Resets the business helper and all four name and value lists, then deletes the temporary
        /// project directory.
        /// </summary>
        private void ClearTBData()
        {
            tbBll = new TBBLL();
            arrName = new ArrayList();
            arrValue = new ArrayList();

            zbNameArr = new ArrayList();
            zbValueArr = new ArrayList();

            this.RemoveProjectDir();
        }

        private void bNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            // A new project first asks about the open one: Yes saves, No discards, and Cancel
            // returns without opening the dialog.
            if (g_bProject)
            {
                DialogResult dr = MessageBox.Show("是否保存当前工程？", "", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (DialogResult.No == dr)
                {

                }
                else if (DialogResult.Yes == dr)
                {
                    bSave_ItemClick(null, null);
                }
                else
                {
                    return;
                }
                // The old project's data and temp files are cleared whether or not it was saved.
                ClearTBData();
            }

            // The dialog gets a reference back to this form through g_FrmTB and is shown modally
            // with this form as its owner.
            FrmAddTB frmTB = new FrmAddTB();
            frmTB.g_FrmTB = this;
            frmTB.ShowDialog(this);
        }
    }
}
