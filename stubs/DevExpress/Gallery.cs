// Stand-in for the DevExpress ribbon gallery (not the real library): gallery items shown as plain Windows Forms
// buttons in the ribbon and in a drop-down.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Ribbon
{
    /// <summary>
    /// 画廊项单击事件处理委托
    /// </summary>
    public delegate void GalleryItemClickEventHandler(object sender, GalleryItemClickEventArgs e);

    /// <summary>
    /// 下拉画廊初始化事件处理委托
    /// </summary>
    public delegate void InplaceGalleryEventHandler(object sender, InplaceGalleryEventArgs e);

    /// <summary>
    /// 画廊项图片自绘事件处理委托
    /// </summary>
    public delegate void GalleryItemCustomDrawEventHandler(object sender, GalleryItemCustomDrawEventArgs e);

    /// <summary>
    /// 画廊项单击事件参数
    /// </summary>
    public class GalleryItemClickEventArgs : EventArgs
    {
        internal GalleryItemClickEventArgs(GalleryItem item)
        {
            Item = item;
        }

        /// <summary>
        /// 被单击的画廊项
        /// </summary>
        public GalleryItem Item { get; private set; }
    }

    /// <summary>
    /// 下拉画廊初始化事件参数
    /// </summary>
    public class InplaceGalleryEventArgs : EventArgs
    {
        internal InplaceGalleryEventArgs(InplaceGallery popup)
        {
            PopupGallery = popup;
        }

        /// <summary>
        /// 将要弹出的画廊
        /// </summary>
        public InplaceGallery PopupGallery { get; private set; }
    }

    /// <summary>
    /// 画廊项图片自绘事件参数
    /// </summary>
    public class GalleryItemCustomDrawEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 画廊项
    /// </summary>
    public class GalleryItem
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public Image Image { get; set; }

        /// <summary>
        /// 鼠标悬停时的图片
        /// </summary>
        public Image HoverImage { get; set; }

        /// <summary>
        /// 提示
        /// </summary>
        public string Hint { get; set; }
    }

    /// <summary>
    /// 画廊项组
    /// </summary>
    public class GalleryItemGroup
    {
        /// <summary>
        /// 构造
        /// </summary>
        public GalleryItemGroup()
        {
            Items = new Collection<GalleryItem>();
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// 组中的画廊项
        /// </summary>
        public Collection<GalleryItem> Items { get; private set; }
    }

    /// <summary>
    /// 画廊：分组的画廊项及其显示方式
    /// </summary>
    public class BaseGallery
    {
        /// <summary>
        /// 构造
        /// </summary>
        public BaseGallery()
        {
            Groups = new Collection<GalleryItemGroup>();
            ShowItemText = false;
            AllowHoverImages = true;
            ColumnCount = 5;
            ImageSize = new Size(32, 17);
        }

        /// <summary>
        /// 画廊项组
        /// </summary>
        public Collection<GalleryItemGroup> Groups { get; private set; }

        /// <summary>
        /// 是否允许筛选（本替代库不提供筛选）
        /// </summary>
        public bool AllowFilter { get; set; }

        /// <summary>
        /// 是否在图片下显示标题
        /// </summary>
        public bool ShowItemText { get; set; }

        /// <summary>
        /// 是否显示组标题
        /// </summary>
        public bool ShowGroupCaption { get; set; }

        /// <summary>
        /// 鼠标悬停时是否换成悬停图片
        /// </summary>
        public bool AllowHoverImages { get; set; }

        /// <summary>
        /// 列数
        /// </summary>
        public int ColumnCount { get; set; }

        /// <summary>
        /// 图片大小
        /// </summary>
        public Size ImageSize { get; set; }

        /// <summary>
        /// 画廊项图片自绘事件
        /// </summary>
        public event GalleryItemCustomDrawEventHandler CustomDrawItemImage;

        /// <summary>
        /// 把各组的画廊项排成按钮放进容器，返回所占高度
        /// </summary>
        internal int Fill(Control host, Action<GalleryItem> click)
        {
            host.Controls.Clear();
            ToolTip tip = new ToolTip();
            int y = 2;
            int cellWidth = ImageSize.Width + 8;
            int cellHeight = ImageSize.Height + 8 + (ShowItemText ? 18 : 0);
            if (ShowItemText) cellWidth = Math.Max(cellWidth, 110);
            foreach (GalleryItemGroup group in Groups)
            {
                if (ShowGroupCaption)
                {
                    Label lbl = new Label();
                    lbl.Text = group.Caption;
                    lbl.Font = new Font(host.Font, FontStyle.Bold);
                    lbl.Bounds = new Rectangle(2, y, cellWidth * ColumnCount, 18);
                    host.Controls.Add(lbl);
                    y += 20;
                }
                int col = 0;
                foreach (GalleryItem item in group.Items)
                {
                    GalleryItem galleryItem = item;
                    Button btn = new Button();
                    btn.FlatStyle = FlatStyle.Flat;
                    btn.Bounds = new Rectangle(2 + col * cellWidth, y, cellWidth - 2, cellHeight - 2);
                    btn.Image = galleryItem.Image == null ? null : new Bitmap(galleryItem.Image, ImageSize);
                    if (ShowItemText)
                    {
                        btn.Text = galleryItem.Caption;
                        btn.TextImageRelation = TextImageRelation.ImageAboveText;
                    }
                    tip.SetToolTip(btn, galleryItem.Hint ?? galleryItem.Caption);
                    if (AllowHoverImages && galleryItem.HoverImage != null)
                    {
                        Image normal = btn.Image;
                        Image hover = new Bitmap(galleryItem.HoverImage, ImageSize);
                        btn.MouseEnter += delegate { btn.Image = hover; };
                        btn.MouseLeave += delegate { btn.Image = normal; };
                    }
                    btn.Paint += delegate
                    {
                        // The arguments raised here are empty, so a handler gets neither the item
                        // nor a place to draw, unlike DevExpress, which passes the item, its
                        // bounds and a drawing cache and lets a handler paint the image itself;
                        // here the event fires on each repaint of each item button.
                        if (CustomDrawItemImage != null) CustomDrawItemImage(this, new GalleryItemCustomDrawEventArgs());
                    };
                    btn.Click += delegate { click(galleryItem); };
                    host.Controls.Add(btn);
                    if (++col == ColumnCount)
                    {
                        col = 0;
                        y += cellHeight;
                    }
                }
                if (col > 0) y += cellHeight;
            }
            return y;
        }
    }

    /// <summary>
    /// 功能区中的画廊：单击项、打开下拉画廊
    /// </summary>
    public class InRibbonGallery : BaseGallery
    {
        /// <summary>
        /// 画廊项单击事件
        /// </summary>
        public event GalleryItemClickEventHandler ItemClick;

        /// <summary>
        /// 下拉画廊初始化事件
        /// </summary>
        public event InplaceGalleryEventHandler InitDropDownGallery;

        internal void OnItemClick(GalleryItem item)
        {
            if (ItemClick != null) ItemClick(this, new GalleryItemClickEventArgs(item));
        }

        /// <summary>
        /// 在控件下方弹出下拉画廊；没有人填写时复制本画廊
        /// </summary>
        internal void ShowDropDown(Control anchor)
        {
            InplaceGallery popup = new InplaceGallery();
            if (InitDropDownGallery != null) InitDropDownGallery(this, new InplaceGalleryEventArgs(popup));
            if (popup.Groups.Count == 0) popup.CreateFrom(this);

            ToolStripDropDown dropDown = new ToolStripDropDown();
            Panel panel = new Panel();
            panel.BackColor = SystemColors.Window;
            int height = popup.Fill(panel, delegate (GalleryItem item)
            {
                dropDown.Close();
                OnItemClick(item);
            });
            int width = 4;
            foreach (Control c in panel.Controls) width = Math.Max(width, c.Right + 2);
            panel.Size = new Size(width, Math.Min(height + 2, 480));
            panel.AutoScroll = height + 2 > 480;
            ToolStripControlHost host = new ToolStripControlHost(panel);
            host.AutoSize = false;
            host.Size = panel.Size;
            dropDown.Items.Add(host);
            dropDown.Show(anchor, new Point(0, anchor.Height));
        }
    }

    /// <summary>
    /// 下拉显示的画廊
    /// </summary>
    public class InplaceGallery : BaseGallery
    {
        /// <summary>
        /// 复制另一画廊的组和项
        /// </summary>
        public void CreateFrom(BaseGallery source)
        {
            Groups.Clear();
            foreach (GalleryItemGroup group in source.Groups)
            {
                GalleryItemGroup copy = new GalleryItemGroup();
                copy.Caption = group.Caption;
                foreach (GalleryItem item in group.Items)
                {
                    GalleryItem itemCopy = new GalleryItem();
                    itemCopy.Caption = item.Caption;
                    itemCopy.Image = item.Image;
                    itemCopy.HoverImage = item.HoverImage;
                    itemCopy.Hint = item.Hint;
                    copy.Items.Add(itemCopy);
                }
                Groups.Add(copy);
            }
        }
    }

    /// <summary>
    /// 功能区中的画廊工具项：一排画廊项按钮和一个下拉按钮
    /// </summary>
    public class RibbonGalleryBarItem : BarItem
    {
        /// <summary>
        /// 构造
        /// </summary>
        public RibbonGalleryBarItem()
        {
            Gallery = new InRibbonGallery();
        }

        /// <summary>
        /// 画廊
        /// </summary>
        public InRibbonGallery Gallery { get; private set; }

        internal override Control CreateControl()
        {
            Panel pnl = new Panel();
            pnl.Size = new Size(260, 88);
            pnl.BorderStyle = BorderStyle.FixedSingle;
            Panel items = new Panel();
            items.Bounds = new Rectangle(0, 0, 236, 86);
            items.AutoScroll = true;
            // 画廊项都在窗口显示前加好，显示时一次排好
            items.HandleCreated += delegate { Gallery.Fill(items, Gallery.OnItemClick); };
            Button drop = new Button();
            drop.Text = "▼";
            drop.Bounds = new Rectangle(238, 0, 20, 86);
            drop.Click += delegate { Gallery.ShowDropDown(pnl); };
            pnl.Controls.Add(items);
            pnl.Controls.Add(drop);
            return pnl;
        }

        /// <summary>
        /// Nothing is refreshed here, so later changes to the gallery's groups are not laid out
        /// again by this method; the ribbon's buttons come only from the Fill call made when the
        /// item panel's handle is created, whereas the DevExpress gallery shows items added or
        /// removed at any time.
        /// </summary>
        internal override void UpdateControl(Control c)
        {
        }
    }

    /// <summary>
    /// 下拉画廊组件
    /// </summary>
    public class GalleryDropDown : Component
    {
        private readonly BaseGallery gallery = new BaseGallery();

        /// <summary>
        /// 画廊
        /// </summary>
        public BaseGallery Gallery
        {
            // The gallery is only held: this stub gives no way to pop the drop-down up, whereas
            // the DevExpress component is shown with its ShowPopup method.
            get { return gallery; }
        }
    }
}
