using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraNavBar;
using ZBTools.BLL;

namespace ZBTools
{
    partial class TBFrm
    {
        private sealed class MakePdfState
        {
            public string strDstWord;

            public string strDstPdf;

            public TBFrm form;

            public MakePdfState()
            {
            }

            public void Run(FrmProgressBar fpb)
            {
                fpb.MaxValue = 100;
                fpb.MinValue = 0;
                fpb.CurrentValue = 0;
                Thread.Sleep(100);
                PDFHelper.MSWord2PDF(this.strDstWord, this.strDstPdf);
                fpb.Info = string.Format("正在生成PDF文件......\r\n{0}", this.form.g_strMakingPDF);
                for (int i = 0; i < 100; i++)
                {
                    fpb.PercentInfo = i.ToString() + "%";
                    fpb.CurrentValue = i;
                    Thread.Sleep(5);
                }
                fpb.CurrentValue = 100;
                Thread.Sleep(1000);
            }
        }
        private sealed class GenerateBidState
        {
            public System.Collections.ArrayList arrName1;

            public System.Collections.ArrayList arrValue1;

            public int[] times;

            public bool bSuccess;

            public TBFrm form;

            public GenerateBidState()
            {
            }

            public void Run(FrmProgressBar fpb)
            {
                fpb.MaxValue = 100;
                fpb.MinValue = 0;
                fpb.CurrentValue = 0;
                Thread.Sleep(100);
                this.bSuccess = this.form.tbBll.generateTBFile(this.arrName1, this.arrValue1, this.form.currentProject, this.times);
                fpb.Info = "正在生成标书......";
                for (int i = 0; i < 100; i++)
                {
                    fpb.PercentInfo = i.ToString() + "%";
                    fpb.CurrentValue = i;
                    Thread.Sleep(5);
                }
                fpb.CurrentValue = 100;
                Thread.Sleep(1000);
            }
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法：创建、布局主窗体的控件并挂接事件。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ribbonControl1 = new RibbonControl();
            this.pmAppMain = new ApplicationMenu();
            this.rpStart = new RibbonPage("开始");
            this.rpSkin = new RibbonPage("外观");
            this.rpHelp = new RibbonPage("帮助");
            this.rpgProject = new RibbonPageGroup("工程");
            this.rpgTB = new RibbonPageGroup("投标");
            this.rpgTool = new RibbonPageGroup("工具");
            this.rbKaibiaoMsg = new RibbonPageGroup("开标信息");
            this.rpgRemind = new RibbonPageGroup("保存提醒");
            this.rpgSkin = new RibbonPageGroup("皮肤");
            this.rpgHelp = new RibbonPageGroup("帮助");
            this.ribbonStatusBar1 = new RibbonStatusBar();
            this.bNew = new BarButtonItem();
            this.bOpen = new BarButtonItem();
            this.bSave = new BarButtonItem();
            this.bSaveAs = new BarButtonItem();
            this.bClosePrj = new BarButtonItem();
            this.bExit = new BarButtonItem();
            this.bDayi = new BarButtonItem();
            this.bUpdateLock = new BarButtonItem();
            this.btnGetCA = new BarButtonItem();
            this.btnExport = new BarButtonItem();
            this.btnQueryTB = new BarButtonItem();
            this.bCD = new BarButtonItem();
            this.btnDWG2PDF = new BarButtonItem();
            this.bHelp = new BarButtonItem();
            this.btnFAQ = new BarButtonItem();
            this.bDefaultSkin = new BarButtonItem();
            this.lblDateMsg = new BarStaticItem();
            this.lblFooterMsg = new BarStaticItem();
            this.chkEnableRemind = new BarEditItem();
            this.txtRemindTime = new BarEditItem();
            this.rgbSkins = new RibbonGalleryBarItem();
            this.rgbiSkins = new RibbonGalleryBarItem();
            this.rgbiFont = new RibbonGalleryBarItem();
            this.rgbiFontColor = new RibbonGalleryBarItem();
            this.gddFontColor = new GalleryDropDown();
            this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel();
            this.navBarCtrl_Left = new NavBarControl();
            this.navBarGroupZB = new NavBarGroup("招标文件");
            this.navBarGroupTBFile = new NavBarGroup("投标文件");
            this.navBarGroupQy = new NavBarGroup("企业资料");
            this.navBarGroupTB = new NavBarGroup("生成投标");
            this.ZBBaseInfo = new NavBarItem("招标文件基本信息");
            this.baseInfo = new NavBarItem("基本信息");
            this.ZizhiLevel = new NavBarItem("企业资质");
            this.xmZongjian = new NavBarItem("项目总监");
            this.xmJianli = new NavBarItem("项目监理");
            this.yejiInfo = new NavBarItem("业绩资料");
            this.huojiangInfo = new NavBarItem("获奖情况");
            this.QyXinyu = new NavBarItem("企业信誉");
            this.sheshiShebei = new NavBarItem("设施设备");
            this.CheckError = new NavBarItem("错误检查");
            this.navBarSignTBFile = new NavBarItem("签章投标文件");
            this.NavBarGenTB = new NavBarItem("生成投标文件");
            this.navBarItemUpPlat = new NavBarItem("登录交易平台");
            this.tvwTBFile = new System.Windows.Forms.TreeView();
            this.imgTree = new System.Windows.Forms.ImageList(this.components);
            this.WebMain = new System.Windows.Forms.WebBrowser();
            this.m_Timer = new System.Windows.Forms.Timer(this.components);
            this.m_TimerPDF = new System.Windows.Forms.Timer(this.components);
            this.m_TimerMsg = new System.Windows.Forms.Timer(this.components);
            this.m_Timer_Remind = new System.Windows.Forms.Timer(this.components);
            this.openDlg = new System.Windows.Forms.OpenFileDialog();
            this.saveDlg = new System.Windows.Forms.SaveFileDialog();
            this.folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.axPDF = new AxiWebPDF.AxPDFReader();
            this.components.Add(this.pmAppMain);
            this.components.Add(this.gddFontColor);
            this.components.Add(this.defaultLookAndFeel1);
            this.SuspendLayout();
            //
            // 功能区按钮
            //
            this.bNew.Caption = "新建工程";
            this.bNew.ItemClick += new ItemClickEventHandler(this.bNew_ItemClick);
            this.bOpen.Caption = "打开工程";
            this.bOpen.ItemClick += new ItemClickEventHandler(this.bOpen_ItemClick);
            this.bSave.Caption = "保存工程";
            this.bSave.ItemClick += new ItemClickEventHandler(this.bSave_ItemClick);
            this.bSaveAs.Caption = "工程另存为";
            this.bSaveAs.ItemClick += new ItemClickEventHandler(this.bSaveAs_ItemClick);
            this.bClosePrj.Caption = "关闭工程";
            this.bClosePrj.ItemClick += new ItemClickEventHandler(this.bClosePrj_ItemClick);
            this.bExit.Caption = "退出";
            this.bExit.ItemClick += new ItemClickEventHandler(this.bExit_ItemClick);
            this.bDayi.Caption = "导入答疑文件";
            this.bDayi.ItemClick += new ItemClickEventHandler(this.bDayi_ItemClick);
            this.bUpdateLock.Caption = "更新企业资料库";
            this.bUpdateLock.ItemClick += new ItemClickEventHandler(this.bUpdateLock_ItemClick);
            this.btnGetCA.Caption = "CA证书";
            this.btnGetCA.ItemClick += new ItemClickEventHandler(this.btnGetCA_ItemClick);
            this.btnExport.Caption = "导出招标PDF文件";
            this.btnExport.ItemClick += new ItemClickEventHandler(this.btnExport_ItemClick);
            this.btnQueryTB.Caption = "查看投标文件";
            this.btnQueryTB.ItemClick += new ItemClickEventHandler(this.btnQueryTB_ItemClick);
            this.bCD.Caption = "刻录光盘";
            this.bCD.ItemClick += new ItemClickEventHandler(this.bCD_ItemClick);
            this.btnDWG2PDF.Caption = "DWG转PDF";
            this.btnDWG2PDF.ItemClick += new ItemClickEventHandler(this.btnDWG2PDF_ItemClick);
            this.bHelp.Caption = "帮助";
            this.bHelp.ItemClick += new ItemClickEventHandler(this.bHelp_ItemClick);
            this.btnFAQ.Caption = "常见问题";
            this.btnFAQ.ItemClick += new ItemClickEventHandler(this.btnFAQ_ItemClick);
            this.bDefaultSkin.Caption = "默认外观";
            this.bDefaultSkin.Tag = "Office Blue";
            this.bDefaultSkin.ItemClick += new ItemClickEventHandler(this.OnPaintStyleClick);
            this.lblDateMsg.Caption = "";
            this.lblFooterMsg.Caption = "";
            // 编辑值为 bool 时显示复选框，否则显示文本框；ExHtml 再从配置还原
            this.chkEnableRemind.Caption = "启用保存提醒";
            this.chkEnableRemind.EditValue = true;
            this.chkEnableRemind.EditValueChanged += new EventHandler(this.chkEnableRemind_EditValueChanged);
            this.txtRemindTime.Caption = "提醒间隔(分钟)";
            this.txtRemindTime.EditValue = "15";
            this.txtRemindTime.EditValueChanged += new EventHandler(this.txtRemindTime_EditValueChanged);
            //
            // 画廊
            //
            this.rgbSkins.Caption = "皮肤";
            this.rgbSkins.Gallery.Groups.Add(new GalleryItemGroup { Caption = "Office 皮肤" });
            this.rgbSkins.Gallery.Groups.Add(new GalleryItemGroup { Caption = "其他皮肤" });
            this.rgbSkins.Gallery.InitDropDownGallery += new InplaceGalleryEventHandler(this.rgbSkins_Gallery_InitDropDownGallery);
            this.rgbSkins.Gallery.ItemClick += new GalleryItemClickEventHandler(this.rgbSkins_Gallery_ItemClick);
            // 以下画廊没有可显示的项，只挂接事件，不放入功能区
            this.rgbiSkins.Gallery.InitDropDownGallery += new InplaceGalleryEventHandler(this.rgbiSkins_Gallery_InitDropDownGallery);
            this.rgbiSkins.Gallery.ItemClick += new GalleryItemClickEventHandler(this.rgbiSkins_Gallery_ItemClick);
            this.rgbiFont.Gallery.ItemClick += new GalleryItemClickEventHandler(this.rgbiFont_Gallery_ItemClick);
            this.rgbiFontColor.Gallery.ItemClick += new GalleryItemClickEventHandler(this.rgbiFontColor_Gallery_ItemClick);
            this.gddFontColor.Gallery.CustomDrawItemImage += new GalleryItemCustomDrawEventHandler(this.gddFontColor_Gallery_CustomDrawItemImage);
            //
            // 功能区页和组
            //
            this.rpgProject.ItemLinks.Add(this.bNew);
            this.rpgProject.ItemLinks.Add(this.bOpen);
            this.rpgProject.ItemLinks.Add(this.bSave);
            this.rpgProject.ItemLinks.Add(this.bSaveAs);
            this.rpgProject.ItemLinks.Add(this.bClosePrj);
            this.rpgProject.ItemLinks.Add(this.bExit);
            this.rpgTB.ItemLinks.Add(this.bDayi);
            this.rpgTB.ItemLinks.Add(this.bUpdateLock);
            this.rpgTB.ItemLinks.Add(this.btnGetCA);
            this.rpgTB.ItemLinks.Add(this.btnExport);
            this.rpgTB.ItemLinks.Add(this.btnQueryTB);
            this.rpgTB.ItemLinks.Add(this.bCD);
            this.rpgTool.ItemLinks.Add(this.btnDWG2PDF);
            this.rbKaibiaoMsg.ItemLinks.Add(this.lblDateMsg);
            this.rbKaibiaoMsg.Visible = false;
            this.rpgRemind.ItemLinks.Add(this.chkEnableRemind);
            this.rpgRemind.ItemLinks.Add(this.txtRemindTime);
            this.rpgSkin.ItemLinks.Add(this.rgbSkins);
            this.rpgSkin.ItemLinks.Add(this.bDefaultSkin);
            this.rpgHelp.ItemLinks.Add(this.bHelp);
            this.rpgHelp.ItemLinks.Add(this.btnFAQ);
            this.rpStart.Groups.Add(this.rpgProject);
            this.rpStart.Groups.Add(this.rpgTB);
            this.rpStart.Groups.Add(this.rpgTool);
            this.rpStart.Groups.Add(this.rpgRemind);
            this.rpStart.Groups.Add(this.rbKaibiaoMsg);
            this.rpSkin.Groups.Add(this.rpgSkin);
            this.rpHelp.Groups.Add(this.rpgHelp);
            //
            // pmAppMain
            //
            this.pmAppMain.ItemLinks.Add(this.bNew);
            this.pmAppMain.ItemLinks.Add(this.bOpen);
            this.pmAppMain.ItemLinks.Add(this.bSave);
            this.pmAppMain.ItemLinks.Add(this.bSaveAs);
            this.pmAppMain.ItemLinks.Add(this.bClosePrj);
            this.pmAppMain.ItemLinks.Add(this.bExit);
            this.pmAppMain.Ribbon = this.ribbonControl1;
            //
            // ribbonControl1
            //
            this.ribbonControl1.Pages.Add(this.rpStart);
            this.ribbonControl1.Pages.Add(this.rpSkin);
            this.ribbonControl1.Pages.Add(this.rpHelp);
            this.ribbonControl1.MouseHover += new EventHandler(this.ribbonControl1_MouseHover);
            this.ribbonControl1.MouseLeave += new EventHandler(this.ribbonControl1_MouseLeave);
            this.ribbonControl1.ApplicationButtonClick += new EventHandler(this.ribbonControl1_ApplicationButtonClick);
            //
            // ribbonStatusBar1
            //
            this.ribbonStatusBar1.ItemLinks.Add(this.lblFooterMsg);
            //
            // imgTree：文档、选中的文档、文件夹、打开的文件夹
            //
            this.imgTree.ImageSize = new Size(16, 16);
            for (int i = 0; i < 4; i++)
            {
                this.imgTree.Images.Add(MakeTreeImage(i));
            }
            //
            // tvwTBFile
            //
            this.tvwTBFile.ImageList = this.imgTree;
            this.tvwTBFile.HideSelection = false;
            this.tvwTBFile.AfterExpand += new TreeViewEventHandler(this.tvwTBFile_AfterExpand);
            this.tvwTBFile.AfterCollapse += new TreeViewEventHandler(this.tvwTBFile_AfterCollapse);
            this.tvwTBFile.AfterSelect += new TreeViewEventHandler(this.tvwTBFile_AfterSelect);
            this.tvwTBFile.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.tvwTBFile_NodeMouseClick);
            //
            // 导航栏
            //
            this.navBarGroupZB.Name = "navBarGroupZB";
            this.navBarGroupZB.ItemLinks.Add(this.ZBBaseInfo);
            this.navBarGroupTBFile.Name = "navBarGroupTBFile";
            this.navBarGroupTBFile.ControlContainer = this.tvwTBFile;
            this.navBarGroupTBFile.GroupClientHeight = 320;
            this.navBarGroupQy.Name = "navBarGroupQy";
            this.navBarGroupQy.ItemLinks.Add(this.baseInfo);
            this.navBarGroupQy.ItemLinks.Add(this.ZizhiLevel);
            this.navBarGroupQy.ItemLinks.Add(this.xmZongjian);
            this.navBarGroupQy.ItemLinks.Add(this.xmJianli);
            this.navBarGroupQy.ItemLinks.Add(this.yejiInfo);
            this.navBarGroupQy.ItemLinks.Add(this.huojiangInfo);
            this.navBarGroupQy.ItemLinks.Add(this.QyXinyu);
            this.navBarGroupQy.ItemLinks.Add(this.sheshiShebei);
            this.navBarGroupTB.Name = "navBarGroupTB";
            this.navBarGroupTB.ItemLinks.Add(this.CheckError);
            this.navBarGroupTB.ItemLinks.Add(this.navBarSignTBFile);
            this.navBarGroupTB.ItemLinks.Add(this.NavBarGenTB);
            this.navBarGroupTB.ItemLinks.Add(this.navBarItemUpPlat);
            this.ZBBaseInfo.LinkClicked += new NavBarLinkEventHandler(this.ZBBaseInfo_LinkClicked);
            this.baseInfo.LinkClicked += new NavBarLinkEventHandler(this.baseInfo_LinkClicked);
            this.ZizhiLevel.LinkClicked += new NavBarLinkEventHandler(this.ZizhiLevel_LinkClicked);
            this.xmZongjian.LinkClicked += new NavBarLinkEventHandler(this.xmZongjian_LinkClicked);
            this.xmJianli.LinkClicked += new NavBarLinkEventHandler(this.xmJianli_LinkClicked);
            this.yejiInfo.LinkClicked += new NavBarLinkEventHandler(this.yejiInfo_LinkClicked);
            this.huojiangInfo.LinkClicked += new NavBarLinkEventHandler(this.huojiangInfo_LinkClicked);
            this.QyXinyu.LinkClicked += new NavBarLinkEventHandler(this.QyXinyu_LinkClicked);
            this.sheshiShebei.LinkClicked += new NavBarLinkEventHandler(this.sheshiShebei_LinkClicked);
            this.CheckError.LinkClicked += new NavBarLinkEventHandler(this.CheckError_LinkClicked);
            this.navBarSignTBFile.LinkClicked += new NavBarLinkEventHandler(this.navBarSignTBFile_LinkClicked);
            this.NavBarGenTB.LinkClicked += new NavBarLinkEventHandler(this.NavBarGenTB_LinkClicked);
            this.navBarItemUpPlat.LinkClicked += new NavBarLinkEventHandler(this.navBarItemUpPlat_LinkClicked);
            this.navBarCtrl_Left.Dock = DockStyle.Left;
            this.navBarCtrl_Left.Width = 240;
            this.navBarCtrl_Left.Groups.Add(this.navBarGroupZB);
            this.navBarCtrl_Left.Groups.Add(this.navBarGroupTBFile);
            this.navBarCtrl_Left.Groups.Add(this.navBarGroupQy);
            this.navBarCtrl_Left.Groups.Add(this.navBarGroupTB);
            this.navBarGroupZB.Expanded = true;
            this.navBarGroupTBFile.Expanded = true;
            this.navBarCtrl_Left.MouseDown += new MouseEventHandler(this.navBarCtrl_Left_MouseDown);
            this.navBarCtrl_Left.MouseMove += new MouseEventHandler(this.navBarCtrl_Left_MouseMove);
            this.navBarCtrl_Left.GroupCollapsed += new NavBarGroupEventHandler(this.navBarCtrl_Left_GroupCollapsed);
            this.navBarCtrl_Left.GroupExpanded += new NavBarGroupEventHandler(this.navBarCtrl_Left_GroupExpanded);
            this.navBarCtrl_Left.LinkClicked += new NavBarLinkEventHandler(this.navBarCtrl_Left_LinkClicked);
            //
            // WebMain
            //
            this.WebMain.Dock = DockStyle.Fill;
            this.WebMain.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.WebMain_DocumentCompleted);
            //
            // 定时器
            //
            this.m_Timer.Interval = 500;
            this.m_Timer.Tick += new EventHandler(this.m_Timer_Tick);
            this.m_TimerPDF.Interval = 1000;
            this.m_TimerPDF.Tick += new EventHandler(this.m_TimerPDF_Tick);
            this.m_TimerMsg.Interval = 30000;
            this.m_TimerMsg.Tick += new EventHandler(this.m_TimerMsg_Tick);
            this.m_Timer_Remind.Interval = 15 * 60 * 1000;
            this.m_Timer_Remind.Tick += new EventHandler(this.m_Timer_Remind_Tick);
            //
            // axPDF：只用于检查 PDF 签章数，不显示
            //
            this.axPDF.Size = new Size(1, 1);
            this.axPDF.Visible = false;
            //
            // TBFrm
            //
            this.ClientSize = new Size(1280, 800);
            this.Controls.Add(this.WebMain);
            this.Controls.Add(this.navBarCtrl_Left);
            this.Controls.Add(this.axPDF);
            this.Controls.Add(this.ribbonStatusBar1);
            this.Controls.Add(this.ribbonControl1);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "益得投标文件制作工具";
            this.Load += new EventHandler(this.TBFrm_Load);
            this.FormClosing += new FormClosingEventHandler(this.TBFrm_FormClosing);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 生成文件树的图标：0 文档，1 选中的文档，2 文件夹，3 打开的文件夹
        /// </summary>
        private static Bitmap MakeTreeImage(int kind)
        {
            Bitmap bmp = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                if (kind < 2)
                {
                    g.FillRectangle(kind == 0 ? Brushes.White : Brushes.LightSkyBlue, 3, 1, 10, 14);
                    g.DrawRectangle(Pens.SteelBlue, 3, 1, 10, 14);
                    for (int y = 4; y < 14; y += 3)
                    {
                        g.DrawLine(Pens.SteelBlue, 5, y, 11, y);
                    }
                }
                else
                {
                    Brush brush = kind == 2 ? Brushes.Goldenrod : Brushes.Gold;
                    g.FillRectangle(brush, 1, 2, 6, 3);
                    g.FillRectangle(brush, 1, 4, 14, 10);
                    g.DrawRectangle(Pens.DarkGoldenrod, 1, 4, 14, 10);
                    if (kind == 3)
                    {
                        g.DrawLine(Pens.DarkGoldenrod, 1, 8, 15, 8);
                    }
                }
            }
            return bmp;
        }

        #endregion

        #region 控件定义

        private RibbonControl ribbonControl1;
        private ApplicationMenu pmAppMain;
        private RibbonPage rpStart;
        private RibbonPage rpSkin;
        private RibbonPage rpHelp;
        private RibbonPageGroup rpgProject;
        private RibbonPageGroup rpgTB;
        private RibbonPageGroup rpgTool;
        private RibbonPageGroup rbKaibiaoMsg;
        private RibbonPageGroup rpgRemind;
        private RibbonPageGroup rpgSkin;
        private RibbonPageGroup rpgHelp;
        private RibbonStatusBar ribbonStatusBar1;
        private BarButtonItem bNew;
        private BarButtonItem bOpen;
        private BarButtonItem bSave;
        private BarButtonItem bSaveAs;
        private BarButtonItem bClosePrj;
        private BarButtonItem bExit;
        private BarButtonItem bDayi;
        private BarButtonItem bUpdateLock;
        private BarButtonItem btnGetCA;
        private BarButtonItem btnExport;
        private BarButtonItem btnQueryTB;
        private BarButtonItem bCD;
        private BarButtonItem btnDWG2PDF;
        private BarButtonItem bHelp;
        private BarButtonItem btnFAQ;
        private BarButtonItem bDefaultSkin;
        private BarStaticItem lblDateMsg;
        private BarStaticItem lblFooterMsg;
        private BarEditItem chkEnableRemind;
        private BarEditItem txtRemindTime;
        private RibbonGalleryBarItem rgbSkins;
        private RibbonGalleryBarItem rgbiSkins;
        private RibbonGalleryBarItem rgbiFont;
        private RibbonGalleryBarItem rgbiFontColor;
        private GalleryDropDown gddFontColor;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
        private NavBarControl navBarCtrl_Left;
        private NavBarGroup navBarGroupZB;
        private NavBarGroup navBarGroupTBFile;
        private NavBarGroup navBarGroupQy;
        private NavBarGroup navBarGroupTB;
        private NavBarItem ZBBaseInfo;
        private NavBarItem baseInfo;
        private NavBarItem ZizhiLevel;
        private NavBarItem xmZongjian;
        private NavBarItem xmJianli;
        private NavBarItem yejiInfo;
        private NavBarItem huojiangInfo;
        private NavBarItem QyXinyu;
        private NavBarItem sheshiShebei;
        private NavBarItem CheckError;
        private NavBarItem navBarSignTBFile;
        private NavBarItem NavBarGenTB;
        private NavBarItem navBarItemUpPlat;
        private System.Windows.Forms.TreeView tvwTBFile;
        private System.Windows.Forms.ImageList imgTree;
        private System.Windows.Forms.WebBrowser WebMain;
        private System.Windows.Forms.Timer m_Timer;
        private System.Windows.Forms.Timer m_TimerPDF;
        private System.Windows.Forms.Timer m_TimerMsg;
        private System.Windows.Forms.Timer m_Timer_Remind;
        private System.Windows.Forms.OpenFileDialog openDlg;
        private System.Windows.Forms.SaveFileDialog saveDlg;
        private System.Windows.Forms.FolderBrowserDialog folderDialog;
        private AxiWebPDF.AxPDFReader axPDF;

        /// <summary>
        /// 左侧导航栏中被单击的组名
        /// </summary>
        private string curName = string.Empty;

        /// <summary>
        /// 被单击的组要保持的状态："expand" 或 "collapse"
        /// </summary>
        private string curState = string.Empty;

        #endregion

        /// <summary>
        /// 初始化控件：设置网站根目录，从配置还原保存提醒设置
        /// </summary>
        private void ExHtml()
        {
            g_strWebRoot = FileBLL.GetTBDstDir();

            bool bEnable;
            if (!bool.TryParse(ConfigAppSettings.GetValue("EnableTBSaveRemind"), out bEnable))
                bEnable = true;
            int nMinutes;
            if (!int.TryParse(ConfigAppSettings.GetValue("TBSaveRemindTime"), out nMinutes) || nMinutes < 1)
                nMinutes = 15;

            // 还原时不经过改变事件，免得把刚读出的值又写回配置
            chkEnableRemind.EditValueChanged -= chkEnableRemind_EditValueChanged;
            txtRemindTime.EditValueChanged -= txtRemindTime_EditValueChanged;
            chkEnableRemind.EditValue = bEnable;
            txtRemindTime.EditValue = nMinutes.ToString();
            chkEnableRemind.EditValueChanged += chkEnableRemind_EditValueChanged;
            txtRemindTime.EditValueChanged += txtRemindTime_EditValueChanged;

            m_Timer_Remind.Interval = nMinutes * 60 * 1000;
            m_Timer_Remind.Enabled = bEnable;
        }

        /// <summary>
        /// 设置界面上的控件状态
        /// </summary>
        /// <param name="bProject">是否已打开工程</param>
        /// <param name="bReloadStart">是否重新加载起始页</param>
        private void SetControlState(bool bProject, bool bReloadStart = false)
        {
            g_bProject = bProject;

            // 需要打开工程才能用的按钮
            BarItem[] prjItems = { bSave, bSaveAs, bClosePrj, bDayi, bUpdateLock, btnExport, bCD };
            foreach (BarItem item in prjItems)
            {
                item.Enabled = bProject;
            }

            // 需要打开工程才能用的导航链接
            NavBarItem[] prjLinks = { ZBBaseInfo, baseInfo, ZizhiLevel, xmZongjian, xmJianli, yejiInfo, huojiangInfo,
                                      QyXinyu, sheshiShebei, CheckError, navBarSignTBFile, NavBarGenTB };
            foreach (NavBarItem link in prjLinks)
            {
                link.Enabled = bProject;
            }
            tvwTBFile.Enabled = bProject;

            if (bReloadStart)
            {
                WebMain.Navigate(FileBLL.GetTBDstUrlPath("start.html"));
            }
        }

        /// <summary>
        /// 取得系统的特殊文件夹路径
        /// </summary>
        [DllImport("shell32.dll")]
        static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, StringBuilder pszPath);

        /// <summary>
        /// 光盘刻录暂存区文件夹
        /// </summary>
        const int CSIDL_CDBURN_AREA = 0x3B;
    }

    /// <summary>
    /// 系统光盘刻录接口(ICDBurn)
    /// </summary>
    [ComImport, Guid("3d73a659-e5d0-4d42-afc0-5121ba425c8d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICDBurn
    {
        /// <summary>
        /// 取得默认刻录机的盘符
        /// </summary>
        void GetRecorderDriveLetter([MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDrive, uint cch);

        /// <summary>
        /// 刻录暂存区中的文件
        /// </summary>
        void Burn(IntPtr hwnd);

        /// <summary>
        /// 是否有可刻录的驱动器
        /// </summary>
        void HasRecordableDrive(ref bool pfHasRecorder);
    }
}
