// Stand-in for DevExpress Skins, LookAndFeel, XtraEditors and Utils (not the real library): a few own colour
// skins applied to plain Windows Forms controls, and painters drawing a skin into a bitmap.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;

namespace DevExpress.Skins
{
    /// <summary>
    /// 可套用皮肤的替代控件
    /// </summary>
    internal interface ISkinnable
    {
        void ApplySkin(SkinContainer skin);
    }

    /// <summary>
    /// 皮肤管理器
    /// </summary>
    public class SkinManager
    {
        private static readonly SkinManager defaultManager = new SkinManager();

        private SkinManager()
        {
            Skins = new SkinContainerCollection();
        }

        /// <summary>
        /// 默认皮肤管理器
        /// </summary>
        public static SkinManager Default
        {
            get { return defaultManager; }
        }

        /// <summary>
        /// 全部皮肤
        /// </summary>
        public SkinContainerCollection Skins { get; private set; }
    }

    /// <summary>
    /// 皮肤集合
    /// </summary>
    public class SkinContainerCollection : IEnumerable
    {
        /// <summary>
        /// 本替代库自带的皮肤，第一个为默认皮肤
        /// </summary>
        internal readonly List<SkinContainer> List = new List<SkinContainer>
        {
            new SkinContainer("Office Blue", 0xDCE7F5, 0xA9C5EB, 0xF0F6FD, 0x6593CF, 0x15428B),
            new SkinContainer("Office Silver", 0xE9EDF1, 0xC5CCD5, 0xF7F8FA, 0x8B949F, 0x3B3B3B),
            new SkinContainer("Office Black", 0xC9CDD2, 0x8E949B, 0xE6E8EB, 0x303030, 0x101010),
            new SkinContainer("暖沙", 0xF2E6D2, 0xD9BF94, 0xFBF5EA, 0x9C7A48, 0x4A3520),
            new SkinContainer("青草", 0xE3F1DC, 0xB5D9A2, 0xF4FAF0, 0x5E9A44, 0x27421B),
            new SkinContainer("丁香", 0xEDE6F3, 0xCDBDE0, 0xF8F5FB, 0x8567A8, 0x3C2A52),
        };

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }

        /// <summary>
        /// 按名称查找皮肤，没有时返回 null
        /// </summary>
        internal SkinContainer Find(string name)
        {
            return List.Find(s => s.SkinName == name);
        }
    }

    /// <summary>
    /// 一个皮肤：名称和几种颜色
    /// </summary>
    public class SkinContainer
    {
        internal SkinContainer(string name, int back, int header, int button, int border, int text)
        {
            SkinName = name;
            Back = Color.FromArgb(255, Color.FromArgb(back));
            Header = Color.FromArgb(255, Color.FromArgb(header));
            Button = Color.FromArgb(255, Color.FromArgb(button));
            Border = Color.FromArgb(255, Color.FromArgb(border));
            Text = Color.FromArgb(255, Color.FromArgb(text));
        }

        /// <summary>
        /// 皮肤名称
        /// </summary>
        public string SkinName { get; private set; }

        internal readonly Color Back;
        internal readonly Color Header;
        internal readonly Color Button;
        internal readonly Color Border;
        internal readonly Color Text;

        /// <summary>
        /// 把皮肤颜色套用到窗体及其中的替代控件
        /// </summary>
        internal static void ApplyTo(Control root, SkinContainer skin)
        {
            if (root is Form)
            {
                root.BackColor = skin.Back;
                root.ForeColor = skin.Text;
            }
            ISkinnable skinnable = root as ISkinnable;
            if (skinnable != null) skinnable.ApplySkin(skin);
            if (root is System.Windows.Forms.Button)
                root.BackColor = skin.Button;
            foreach (Control child in root.Controls)
                ApplyTo(child, skin);
        }
    }
}

namespace DevExpress.LookAndFeel
{
    /// <summary>
    /// 外观：当前皮肤；默认外观改变时重新着色所有打开的窗体
    /// </summary>
    public class UserLookAndFeel
    {
        private static readonly UserLookAndFeel defaultLookAndFeel = new UserLookAndFeel();

        /// <summary>
        /// 当前皮肤
        /// </summary>
        internal SkinContainer Skin = SkinManager.Default.Skins.List[0];

        /// <summary>
        /// 程序的默认外观
        /// </summary>
        public static UserLookAndFeel Default
        {
            get { return defaultLookAndFeel; }
        }

        /// <summary>
        /// 绘制当前皮肤的绘制器
        /// </summary>
        public BaseLookAndFeelPainters Painter
        {
            get { return new BaseLookAndFeelPainters(Skin); }
        }

        /// <summary>
        /// 按名称设置皮肤；未知名称不改变
        /// </summary>
        public void SetSkinStyle(string skinName)
        {
            SkinContainer skin = SkinManager.Default.Skins.Find(skinName);
            if (skin == null) return;
            Skin = skin;
            if (this != defaultLookAndFeel) return;
            // This stub shows a new default skin only by recolouring the forms open at that
            // moment, their plain buttons and the ISkinnable controls in them, and a skin set on
            // any other look-and-feel changes nothing on screen; DevExpress instead raises the
            // look-and-feel's StyleChanged event, and skinned controls repaint themselves.
            foreach (Form form in Application.OpenForms)
                SkinContainer.ApplyTo(form, skin);
        }
    }

    /// <summary>
    /// 默认外观组件
    /// </summary>
    public class DefaultLookAndFeel : Component
    {
        /// <summary>
        /// 程序的默认外观
        /// </summary>
        public UserLookAndFeel LookAndFeel
        {
            get { return UserLookAndFeel.Default; }
        }
    }

    /// <summary>
    /// 一个皮肤的绘制器
    /// </summary>
    public class BaseLookAndFeelPainters
    {
        internal BaseLookAndFeelPainters(SkinContainer skin)
        {
            GroupPanel = new SkinPainter(skin, 0);
            Border = new SkinPainter(skin, 1);
            Button = new SkinPainter(skin, 2);
        }

        /// <summary>
        /// 面板背景
        /// </summary>
        public ObjectPainter GroupPanel { get; private set; }

        /// <summary>
        /// 边框
        /// </summary>
        public ObjectPainter Border { get; private set; }

        /// <summary>
        /// 按钮
        /// </summary>
        public ObjectPainter Button { get; private set; }
    }

    /// <summary>
    /// 按皮肤颜色绘制面板(0)、边框(1)或按钮(2)
    /// </summary>
    internal class SkinPainter : ObjectPainter
    {
        private readonly SkinContainer skin;
        private readonly int part;

        internal SkinPainter(SkinContainer skin, int part)
        {
            this.skin = skin;
            this.part = part;
        }

        public override void DrawObject(ObjectInfoArgs e)
        {
            Graphics g = e.Cache.Graphics;
            Rectangle r = e.Bounds;
            if (r.Width <= 0 || r.Height <= 0) return;
            if (part == 0)
            {
                using (Brush b = new SolidBrush(skin.Back)) g.FillRectangle(b, r);
            }
            else if (part == 1)
            {
                using (Pen p = new Pen(skin.Border)) g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
            }
            else
            {
                using (Brush b = new LinearGradientBrush(r, skin.Button, skin.Header, LinearGradientMode.Vertical))
                    g.FillRectangle(b, r);
                using (Pen p = new Pen(skin.Border)) g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
            }
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// 按钮：带自己的外观
    /// </summary>
    public class SimpleButton : Button
    {
        /// <summary>
        /// Each button has its own look-and-feel, so SetSkinStyle called on it only changes that
        /// object's Skin field and repaints nothing; the control stays a plain Windows Forms
        /// button, whereas DevExpress's SimpleButton draws itself with skins.
        /// </summary>
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();

        /// <summary>
        /// 本按钮的外观
        /// </summary>
        public UserLookAndFeel LookAndFeel
        {
            get { return lookAndFeel; }
        }
    }
}

namespace DevExpress.Utils
{
    /// <summary>
    /// 外观属性
    /// </summary>
    public class AppearanceObject
    {
        private Color foreColor;

        /// <summary>
        /// 文字颜色
        /// </summary>
        public Color ForeColor
        {
            get { return foreColor; }
            set
            {
                foreColor = value;
                if (Changed != null) Changed();
            }
        }

        /// <summary>
        /// 外观改变时通知显示它的控件
        /// </summary>
        internal Action Changed;
    }
}

namespace DevExpress.Utils.Drawing
{
    /// <summary>
    /// 绘图缓存：包装 Graphics
    /// </summary>
    public class GraphicsCache
    {
        /// <summary>
        /// 构造
        /// </summary>
        public GraphicsCache(Graphics g)
        {
            Graphics = g;
        }

        internal readonly Graphics Graphics;
    }

    /// <summary>
    /// 绘制参数
    /// </summary>
    public class ObjectInfoArgs
    {
        /// <summary>
        /// 绘制区域
        /// </summary>
        public Rectangle Bounds { get; set; }

        internal GraphicsCache Cache;
    }

    /// <summary>
    /// 带绘图缓存的绘制参数
    /// </summary>
    public class StyleObjectInfoArgs : ObjectInfoArgs
    {
        /// <summary>
        /// 构造
        /// </summary>
        public StyleObjectInfoArgs(GraphicsCache cache)
        {
            Cache = cache;
        }
    }

    /// <summary>
    /// 绘制器
    /// </summary>
    public abstract class ObjectPainter
    {
        /// <summary>
        /// 绘制
        /// </summary>
        public abstract void DrawObject(ObjectInfoArgs e);
    }
}
