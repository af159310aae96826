// Stand-in for DevExpress XtraNavBar (not the real library): a navigation bar on plain Windows Forms, with
// stacked group captions painted by the bar, link labels and an optional hosted control per group.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils;

namespace DevExpress.XtraNavBar
{
    /// <summary>
    /// 链接单击事件处理委托
    /// </summary>
    public delegate void NavBarLinkEventHandler(object sender, NavBarLinkEventArgs e);

    /// <summary>
    /// 组展开、折叠事件处理委托
    /// </summary>
    public delegate void NavBarGroupEventHandler(object sender, NavBarGroupEventArgs e);

    /// <summary>
    /// 链接单击事件参数
    /// </summary>
    public class NavBarLinkEventArgs : EventArgs
    {
        internal NavBarLinkEventArgs(NavBarItemLink link)
        {
            Link = link;
        }

        /// <summary>
        /// 被单击的链接
        /// </summary>
        public NavBarItemLink Link { get; private set; }
    }

    /// <summary>
    /// 组展开、折叠事件参数
    /// </summary>
    public class NavBarGroupEventArgs : EventArgs
    {
        internal NavBarGroupEventArgs(NavBarGroup group)
        {
            Group = group;
        }

        /// <summary>
        /// 展开或折叠的组
        /// </summary>
        public NavBarGroup Group { get; private set; }
    }

    /// <summary>
    /// 点击位置信息
    /// </summary>
    public class NavBarHitInfo
    {
        /// <summary>
        /// 是否在组标题上
        /// </summary>
        public bool InGroupCaption { get; internal set; }

        /// <summary>
        /// 是否在组标题右侧的展开按钮上
        /// </summary>
        public bool InExpandButton { get; internal set; }

        /// <summary>
        /// 是否在组按钮（即展开按钮）上
        /// </summary>
        public bool InGroupButton
        {
            get { return InExpandButton; }
        }

        /// <summary>
        /// 所在的组
        /// </summary>
        public NavBarGroup Group { get; internal set; }
    }

    /// <summary>
    /// 导航元素
    /// </summary>
    public class NavElement
    {
        /// <summary>
        /// 构造
        /// </summary>
        public NavElement()
        {
            Appearance = new AppearanceObject();
        }

        /// <summary>
        /// 外观
        /// </summary>
        public AppearanceObject Appearance { get; private set; }

        /// <summary>
        /// 附加数据
        /// </summary>
        public object Tag { get; set; }
    }

    /// <summary>
    /// 导航项：在组中显示为链接
    /// </summary>
    public class NavBarItem : NavElement
    {
        private bool enabled = true;

        /// <summary>
        /// 显示本项的链接
        /// </summary>
        internal readonly List<NavBarItemLink> Links = new List<NavBarItemLink>();

        /// <summary>
        /// 构造
        /// </summary>
        public NavBarItem(string caption)
        {
            // Caption can be set only here, unlike DevExpress, where an item's caption can be
            // changed later and its links show the new text.
            Caption = caption;
            Appearance.Changed = delegate { foreach (NavBarItemLink link in Links) link.Update(); };
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Caption { get; private set; }

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                foreach (NavBarItemLink link in Links) link.Update();
            }
        }

        /// <summary>
        /// 链接单击事件
        /// </summary>
        public event NavBarLinkEventHandler LinkClicked;

        internal void OnLinkClicked(NavBarLinkEventArgs e)
        {
            if (LinkClicked != null) LinkClicked(this, e);
        }
    }

    /// <summary>
    /// 组中的一个链接
    /// </summary>
    public class NavBarItemLink
    {
        /// <summary>
        /// 显示本链接的标签
        /// </summary>
        internal readonly LinkLabel Label = new LinkLabel();

        internal NavBarItemLink(NavBarItem item, NavBarGroup group)
        {
            Item = item;
            Label.AutoSize = false;
            Label.Height = 20;
            Label.LinkBehavior = LinkBehavior.HoverUnderline;
            Label.LinkClicked += delegate
            {
                NavBarLinkEventArgs e = new NavBarLinkEventArgs(this);
                Item.OnLinkClicked(e);
                if (group.Bar != null) group.Bar.OnLinkClicked(e);
            };
            Update();
        }

        /// <summary>
        /// 导航项
        /// </summary>
        public NavBarItem Item { get; private set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Caption
        {
            get { return Item.Caption; }
        }

        internal void Update()
        {
            Label.Text = Item.Caption;
            Label.Enabled = Item.Enabled;
            Label.LinkColor = Item.Appearance.ForeColor.IsEmpty ? Color.Black : Item.Appearance.ForeColor;
        }
    }

    /// <summary>
    /// 组中的链接集合
    /// </summary>
    public class NavLinkCollection : Collection<NavBarItemLink>
    {
        private readonly NavBarGroup group;

        internal NavLinkCollection(NavBarGroup group)
        {
            this.group = group;
        }

        /// <summary>
        /// 为导航项加一个链接
        /// </summary>
        public NavBarItemLink Add(NavBarItem item)
        {
            NavBarItemLink link = new NavBarItemLink(item, group);
            item.Links.Add(link);
            Add(link);
            return link;
        }

        protected override void InsertItem(int index, NavBarItemLink item)
        {
            base.InsertItem(index, item);
            if (group.Bar != null) group.Bar.Relayout();
        }

        protected override void RemoveItem(int index)
        {
            NavBarItemLink link = this[index];
            base.RemoveItem(index);
            link.Item.Links.Remove(link);
            link.Label.Dispose();
            if (group.Bar != null) group.Bar.Relayout();
        }
    }

    /// <summary>
    /// 导航组：标题、链接和可选的宿主控件
    /// </summary>
    public class NavBarGroup
    {
        private bool expanded;
        private int groupClientHeight = 100;

        /// <summary>
        /// 所在导航栏
        /// </summary>
        internal NavBarControl Bar;

        /// <summary>
        /// 标题区域（导航栏坐标）
        /// </summary>
        internal Rectangle CaptionBounds;

        /// <summary>
        /// 构造
        /// </summary>
        public NavBarGroup(string caption)
        {
            Caption = caption;
            ItemLinks = new NavLinkCollection(this);
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Caption { get; private set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 组中的链接
        /// </summary>
        public NavLinkCollection ItemLinks { get; private set; }

        /// <summary>
        /// 组中显示的控件（如文件树），高度为 GroupClientHeight
        /// </summary>
        public Control ControlContainer { get; set; }

        /// <summary>
        /// 宿主控件的高度
        /// </summary>
        public int GroupClientHeight
        {
            get { return groupClientHeight; }
            set
            {
                groupClientHeight = value;
                if (Bar != null) Bar.Relayout();
            }
        }

        /// <summary>
        /// 是否展开；改变时触发导航栏的 GroupExpanded 或 GroupCollapsed
        /// </summary>
        public bool Expanded
        {
            get { return expanded; }
            set
            {
                if (expanded == value) return;
                expanded = value;
                if (Bar != null)
                {
                    Bar.Relayout();
                    Bar.OnExpandedChanged(this);
                }
            }
        }
    }

    /// <summary>
    /// 导航组集合
    /// </summary>
    public class NavBarGroupCollection : Collection<NavBarGroup>
    {
        private readonly NavBarControl bar;

        internal NavBarGroupCollection(NavBarControl bar)
        {
            this.bar = bar;
        }

        protected override void InsertItem(int index, NavBarGroup item)
        {
            // Only insertion is handled. Removing or replacing a group does not lay the bar out
            // again or take that group's link labels and hosted control off the bar, and a
            // replacing group never gets its Bar set. In DevExpress, changes to Groups update the
            // bar.
            base.InsertItem(index, item);
            item.Bar = bar;
            bar.Relayout();
        }
    }

    /// <summary>
    /// 导航栏：从上到下排列各组，单击组标题右侧的展开按钮展开或折叠（单击标题其余部分由窗体的 MouseDown 处理）
    /// </summary>
    public class NavBarControl : Control, ISkinnable
    {
        private const int CaptionHeight = 26;
        private const int LinkHeight = 22;
        private const int ButtonWidth = 24;
        private Color headerColor = SystemColors.ControlDark;
        private Color borderColor = SystemColors.ControlDarkDark;

        /// <summary>
        /// 构造
        /// </summary>
        public NavBarControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Groups = new NavBarGroupCollection(this);
        }

        /// <summary>
        /// 导航组
        /// </summary>
        public NavBarGroupCollection Groups { get; private set; }

        /// <summary>
        /// 组折叠事件
        /// </summary>
        public event NavBarGroupEventHandler GroupCollapsed;

        /// <summary>
        /// 组展开事件
        /// </summary>
        public event NavBarGroupEventHandler GroupExpanded;

        /// <summary>
        /// 链接单击事件
        /// </summary>
        public event NavBarLinkEventHandler LinkClicked;

        /// <summary>
        /// 计算某点（导航栏坐标）落在哪个组标题上
        /// </summary>
        public NavBarHitInfo CalcHitInfo(Point pt)
        {
            // Only group captions are tested. A point over a link or a hosted control gives info
            // with no group and both flags false, whereas DevExpress hit info also reports links
            // (InLink, Link).
            NavBarHitInfo info = new NavBarHitInfo();
            foreach (NavBarGroup group in Groups)
            {
                if (!group.CaptionBounds.Contains(pt)) continue;
                info.Group = group;
                info.InGroupCaption = true;
                info.InExpandButton = pt.X >= group.CaptionBounds.Right - ButtonWidth;
            }
            return info;
        }

        internal void OnExpandedChanged(NavBarGroup group)
        {
            NavBarGroupEventHandler handler = group.Expanded ? GroupExpanded : GroupCollapsed;
            if (handler != null) handler(this, new NavBarGroupEventArgs(group));
        }

        internal void OnLinkClicked(NavBarLinkEventArgs e)
        {
            if (LinkClicked != null) LinkClicked(this, e);
        }

        /// <summary>
        /// 重新排列组标题、链接和宿主控件
        /// </summary>
        internal void Relayout()
        {
            // 先算出标题和链接所占高度，宿主控件最多占用剩下的空间
            int fixedHeight = 0;
            foreach (NavBarGroup group in Groups)
            {
                fixedHeight += CaptionHeight + 2;
                if (group.Expanded) fixedHeight += group.ItemLinks.Count * LinkHeight;
            }
            int y = 0;
            foreach (NavBarGroup group in Groups)
            {
                group.CaptionBounds = new Rectangle(0, y, ClientSize.Width, CaptionHeight);
                y += CaptionHeight;
                foreach (NavBarItemLink link in group.ItemLinks)
                {
                    if (link.Label.Parent != this) Controls.Add(link.Label);
                    link.Label.Visible = group.Expanded;
                    if (!group.Expanded) continue;
                    link.Label.Bounds = new Rectangle(16, y + 1, Math.Max(0, ClientSize.Width - 20), LinkHeight - 2);
                    y += LinkHeight;
                }
                Control hosted = group.ControlContainer;
                if (hosted != null)
                {
                    if (hosted.Parent != this) Controls.Add(hosted);
                    hosted.Visible = group.Expanded;
                    if (group.Expanded)
                    {
                        int height = Math.Min(group.GroupClientHeight, Math.Max(60, ClientSize.Height - fixedHeight));
                        hosted.Bounds = new Rectangle(2, y, Math.Max(0, ClientSize.Width - 4), height);
                        y += height;
                    }
                }
                y += 2;
            }
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Relayout();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left) return;
            NavBarHitInfo info = CalcHitInfo(e.Location);
            if (info.InExpandButton) info.Group.Expanded = !info.Group.Expanded;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Brush back = new SolidBrush(headerColor))
            using (Pen border = new Pen(borderColor))
            using (Brush text = new SolidBrush(ForeColor))
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                foreach (NavBarGroup group in Groups)
                {
                    Rectangle r = group.CaptionBounds;
                    e.Graphics.FillRectangle(back, r);
                    e.Graphics.DrawRectangle(border, r.X, r.Y, r.Width - 1, r.Height - 1);
                    e.Graphics.DrawString(group.Caption, bold, text, r.X + 6, r.Y + 6);
                    e.Graphics.DrawString(group.Expanded ? "▲" : "▼", Font, text, r.Right - ButtonWidth + 4, r.Y + 6);
                }
            }
        }

        void ISkinnable.ApplySkin(SkinContainer skin)
        {
            BackColor = skin.Back;
            ForeColor = skin.Text;
            headerColor = skin.Header;
            borderColor = skin.Border;
            Invalidate();
        }
    }
}
