/*
 * Shows a bid XML file in a three-tab dialog: root attributes plus the two BiaoShu dates on the
 * first tab, every TBFiles element on the second and every TBInfo element on the third. The
 * constructor builds the three list views before it loads the file, because the loader writes
 * straight into those lists. Read errors and a missing file are not thrown; they appear as a
 * single row on the project tab and leave the other two tabs empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace ZBTools
{
    /// <summary>
    /// 查看投标文件：显示TB.xml中的项目信息、投标文件列表(TBFiles)和投标关键信息(TBInfo)
    /// </summary>
    public class FrmTBDetail : Form
    {
        /// <summary>
        /// 项目信息属性的中文名称
        /// </summary>
        private static readonly Dictionary<string, string> AttrNames = new Dictionary<string, string>
        {
            { "XiangMuMC", "项目名称" },
            { "BiaoDuanBM", "标段编号" },
            { "BiaoDuanMC", "标段名称" },
            { "ZhaoBiaoDL", "招标代理" },
            { "JianSheDW", "招标人名称" },
            { "TBDW", "投标人名称" },
            { "MachineKey", "机器码" },
            { "SoftWare", "制作软件" },
            { "CheckNo", "校验号" },
            { "Version", "版本" },
            { "ZipContent", "压缩内容" }
        };

        private ListView lvProject;
        private ListView lvFiles;
        private ListView lvInfo;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tbXmlPath">解压后的TB.xml路径</param>
        public FrmTBDetail(string tbXmlPath)
        {
            // Must run before loading, because LoadTBXml adds rows to list views that are created
            // here.
            InitializeComponent();
            LoadTBXml(tbXmlPath);
        }

        private void InitializeComponent()
        {
            TabControl tabs = new TabControl();
            lvProject = NewListView(new string[] { "项目", "内容" }, new int[] { 120, 520 });
            lvFiles = NewListView(new string[] { "序号", "文件名称", "投标文件", "文件类别", "是否签名", "文件哈希" }, new int[] { 50, 180, 160, 70, 70, 200 });
            lvInfo = NewListView(new string[] { "序号", "名称", "值", "单位" }, new int[] { 50, 180, 330, 60 });
            SuspendLayout();

            tabs.Dock = DockStyle.Fill;
            tabs.TabPages.Add(NewPage("项目信息", lvProject));
            tabs.TabPages.Add(NewPage("投标文件", lvFiles));
            tabs.TabPages.Add(NewPage("投标信息", lvInfo));

            ClientSize = new Size(700, 420);
            Controls.Add(tabs);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "查看投标文件";
            ResumeLayout(false);
        }

        /// <summary>
        /// Builds a grid-style detail list. Each header is paired with the pixel width at the same
        /// index, so widths needs at least as many entries as columns.
        /// </summary>
        private static ListView NewListView(string[] columns, int[] widths)
        {
            ListView lv = new ListView();
            lv.Dock = DockStyle.Fill;
            lv.View = View.Details;
            lv.FullRowSelect = true;
            lv.GridLines = true;
            for (int i = 0; i < columns.Length; i++)
            {
                lv.Columns.Add(columns[i], widths[i]);
            }
            return lv;
        }

        private static TabPage NewPage(string text, Control content)
        {
            TabPage page = new TabPage(text);
            page.Controls.Add(content);
            return page;
        }

        /// <summary>
        /// 读取TB.xml并填入列表
        /// </summary>
        private void LoadTBXml(string tbXmlPath)
        {
            if (!File.Exists(tbXmlPath))
            {
                lvProject.Items.Add(new ListViewItem(new string[] { "错误", "投标文件中没有找到TB.xml，不是有效的投标文件。" }));
                return;
            }
            XmlDocument doc = new XmlDocument();
            // With no resolver, the loader does not fetch external DTDs or entities that the file
            // references.
            doc.XmlResolver = null;
            try
            {
                doc.Load(tbXmlPath);
            }
            catch (Exception err)
            {
                lvProject.Items.Add(new ListViewItem(new string[] { "错误", "TB.xml无法读取：" + err.Message }));
                return;
            }
            XmlElement root = doc.DocumentElement;
            // GetAttribute gives an empty string when the project name is absent, and the title
            // then ends in a dash.
            Text = "查看投标文件 - " + root.GetAttribute("XiangMuMC");

            foreach (XmlAttribute attr in root.Attributes)
            {
                string name;
                // Attributes with no known Chinese label are listed under their raw XML name, so
                // every root attribute appears, in document order.
                if (!AttrNames.TryGetValue(attr.Name, out name)) name = attr.Name;
                lvProject.Items.Add(new ListViewItem(new string[] { name, attr.Value }));
            }
            XmlElement biaoShu = root["BiaoShu"];
            if (biaoShu != null)
            {
                lvProject.Items.Add(new ListViewItem(new string[] { "标书创建时间", biaoShu.GetAttribute("CreatBiaoShuDate") }));
                lvProject.Items.Add(new ListViewItem(new string[] { "标书生成时间", biaoShu.GetAttribute("EndBiaoShuDate") }));
            }

            // The leading double slash searches the whole document, so TBFiles elements at any
            // depth are listed, not only direct children of the root.
            foreach (XmlElement file in root.SelectNodes("//TBFiles"))
            {
                // The signed column shows 是 when FileSignature is non-empty and 否 when it is
                // missing or empty; the signature itself is not checked.
                lvFiles.Items.Add(new ListViewItem(new string[]
                {
                    file.GetAttribute("Xh"),
                    file.GetAttribute("FileName"),
                    file.GetAttribute("TenderName"),
                    file.GetAttribute("TBFileLx"),
                    file.GetAttribute("FileSignature") != "" ? "是" : "否",
                    file.GetAttribute("Ehash")
                }));
            }

            foreach (XmlElement info in root.SelectNodes("//TBInfo"))
            {
                lvInfo.Items.Add(new ListViewItem(new string[]
                {
                    info.GetAttribute("Xh"),
                    info.GetAttribute("Key"),
                    info.GetAttribute("Value"),
                    info.GetAttribute("KeyExt")
                }));
            }
        }
    }
}
