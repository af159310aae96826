// Stand-in for DevExpress XtraBars.Ribbon (not the real library): a ribbon made of plain Windows Forms controls
// (a tab page per ribbon page, a group box of buttons per page group).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;

namespace DevExpress.XtraBars.Ribbon
{
    /// <summary>
    /// 带功能区的窗体：加载时套用当前皮肤
    /// </summary>
    public class RibbonForm : Form
    {
        protected override void OnLoad(EventArgs e)
        {
            SkinContainer.ApplyTo(this, UserLookAndFeel.Default.Skin);
            base.OnLoad(e);
        }
    }

    /// <summary>
    /// 功能区：左侧为应用程序按钮，右侧为各页的选项卡
    /// </summary>
    public class RibbonControl : Control, ISkinnable
    {
        private readonly Button appButton = new Button();
        private readonly TabControl tabs = new TabControl();
        private Image appIcon;

        /// <summary>
        /// 应用程序菜单
        /// </summary>
        internal ApplicationMenu AppMenu;

        /// <summary>
        /// 构造
        /// </summary>
        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Height = 148;
            appButton.Text = "文件";
            appButton.TextImageRelation = TextImageRelation.ImageAboveText;
            appButton.Click += delegate
            {
                if (ApplicationButtonClick != null) ApplicationButtonClick(this, EventArgs.Empty);
                if (AppMenu != null) AppMenu.Show(appButton);
            };
            // 鼠标在应用程序按钮上停留、离开时触发功能区的同名事件
            appButton.MouseHover += delegate { OnMouseHover(EventArgs.Empty); };
            appButton.MouseLeave += delegate { OnMouseLeave(EventArgs.Empty); };
            Controls.Add(appButton);
            Controls.Add(tabs);
            Pages = new RibbonPageCollection(tabs);
        }

        /// <summary>
        /// 功能区的页
        /// </summary>
        public RibbonPageCollection Pages { get; private set; }

        /// <summary>
        /// 应用程序按钮的图标
        /// </summary>
        public Image ApplicationIcon
        {
            get { return appIcon; }
            set
            {
                appIcon = value;
                appButton.Image = value == null ? null : new Bitmap(value, 32, 32);
            }
        }

        /// <summary>
        /// 单击应用程序按钮事件
        /// </summary>
        public event EventHandler ApplicationButtonClick;

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            appButton.Bounds = new Rectangle(2, 2, 64, Height - 4);
            tabs.Bounds = new Rectangle(70, 0, Math.Max(0, Width - 70), Height);
        }

        void ISkinnable.ApplySkin(SkinContainer skin)
        {
            BackColor = skin.Header;
            foreach (TabPage page in tabs.TabPages)
            {
                page.UseVisualStyleBackColor = false;
                page.BackColor = skin.Back;
            }
        }
    }

    /// <summary>
    /// 功能区页集合
    /// </summary>
    public class RibbonPageCollection : Collection<RibbonPage>
    {
        private readonly TabControl tabs;

        internal RibbonPageCollection(TabControl tabs)
        {
            this.tabs = tabs;
        }

        protected override void InsertItem(int index, RibbonPage item)
        {
            base.InsertItem(index, item);
            // Only insertion reaches the tab control. Removing or replacing a page leaves its tab
            // showing, unlike DevExpress, where changes to Pages update the ribbon.
            tabs.TabPages.Insert(index, item.TabPage);
        }
    }

    /// <summary>
    /// 功能区页：一个选项卡，横向排列各组
    /// </summary>
    public class RibbonPage
    {
        private readonly FlowLayoutPanel flow = new FlowLayoutPanel();

        /// <summary>
        /// 显示本页的选项卡
        /// </summary>
        internal readonly TabPage TabPage = new TabPage();

        /// <summary>
        /// 构造
        /// </summary>
        public RibbonPage(string text)
        {
            TabPage.Text = text;
            flow.Dock = DockStyle.Fill;
            flow.WrapContents = false;
            flow.AutoScroll = true;
            TabPage.Controls.Add(flow);
            Groups = new RibbonPageGroupCollection(flow);
        }

        /// <summary>
        /// 本页的组
        /// </summary>
        public RibbonPageGroupCollection Groups { get; private set; }
    }

    /// <summary>
    /// 功能区页的组集合
    /// </summary>
    public class RibbonPageGroupCollection : Collection<RibbonPageGroup>
    {
        private readonly FlowLayoutPanel flow;

        internal RibbonPageGroupCollection(FlowLayoutPanel flow)
        {
            this.flow = flow;
        }

        protected override void InsertItem(int index, RibbonPageGroup item)
        {
            base.InsertItem(index, item);
            // As with pages, only insertion is mirrored: a group removed or replaced in this
            // collection keeps its group box on the page.
            flow.Controls.Add(item.Box);
            flow.Controls.SetChildIndex(item.Box, index);
        }
    }

    /// <summary>
    /// 功能区页中的组：一个分组框，工具项按列排列，每列最多三行
    /// </summary>
    public class RibbonPageGroup
    {
        private const int Top = 18;
        private const int ClientHeight = 90;

        /// <summary>
        /// 显示本组的分组框
        /// </summary>
        internal readonly GroupBox Box = new GroupBox();

        /// <summary>
        /// 构造
        /// </summary>
        public RibbonPageGroup(string text)
        {
            Box.Text = text;
            Box.Height = Top + ClientHeight + 4;
            ItemLinks = new BarItemLinkCollection(Relayout);
        }

        /// <summary>
        /// 组中的工具项
        /// </summary>
        public BarItemLinkCollection ItemLinks { get; private set; }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool Visible
        {
            get { return Box.Visible; }
            set { Box.Visible = value; }
        }

        private void Relayout()
        {
            int x = 6, y = Top, colWidth = 0;
            foreach (BarItem item in ItemLinks)
            {
                Control c = item.Control;
                if (c.Parent != Box) Box.Controls.Add(c);
                if (y > Top && y + c.Height > Top + ClientHeight)
                {
                    x += colWidth + 4;
                    y = Top;
                    colWidth = 0;
                }
                c.Location = new Point(x, y);
                y += c.Height + 2;
                colWidth = Math.Max(colWidth, c.Width);
            }
            Box.Width = Math.Max(x + colWidth + 6, TextRenderer.MeasureText(Box.Text, Box.Font).Width + 16);
        }
    }

    /// <summary>
    /// 状态栏：工具项从左到右排列
    /// </summary>
    public class RibbonStatusBar : Control, ISkinnable
    {
        /// <summary>
        /// 构造
        /// </summary>
        public RibbonStatusBar()
        {
            Dock = DockStyle.Bottom;
            Height = 26;
            ItemLinks = new BarItemLinkCollection(Relayout);
        }

        /// <summary>
        /// 状态栏中的工具项
        /// </summary>
        public BarItemLinkCollection ItemLinks { get; private set; }

        private void Relayout()
        {
            int x = 4;
            foreach (BarItem item in ItemLinks)
            {
                Control c = item.Control;
                if (c.Parent != this) Controls.Add(c);
                c.Location = new Point(x, 1);
                x += c.Width + 8;
            }
        }

        void ISkinnable.ApplySkin(SkinContainer skin)
        {
            BackColor = skin.Header;
            ForeColor = skin.Text;
        }
    }

    /// <summary>
    /// 应用程序菜单：单击应用程序按钮时弹出
    /// </summary>
    public class ApplicationMenu : Component
    {
        private RibbonControl ribbon;

        /// <summary>
        /// 构造
        /// </summary>
        public ApplicationMenu()
        {
            ItemLinks = new BarItemLinkCollection(delegate { });
        }

        /// <summary>
        /// 所属功能区
        /// </summary>
        public RibbonControl Ribbon
        {
            get { return ribbon; }
            set
            {
                ribbon = value;
                ribbon.AppMenu = this;
            }
        }

        /// <summary>
        /// 菜单中的工具项
        /// </summary>
        public BarItemLinkCollection ItemLinks { get; private set; }

        /// <summary>
        /// 在按钮下方弹出菜单
        /// </summary>
        internal void Show(Control button)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (BarItem item in ItemLinks)
            {
                BarItem barItem = item;
                ToolStripMenuItem mi = new ToolStripMenuItem(barItem.Caption);
                mi.Enabled = barItem.Enabled;
                mi.Click += delegate { barItem.PerformClick(); };
                menu.Items.Add(mi);
            }
            menu.Show(button, new Point(0, button.Height));
        }
    }
}
