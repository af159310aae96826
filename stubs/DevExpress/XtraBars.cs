// Stand-in for DevExpress XtraBars (not the real library): bar items built on plain Windows Forms controls.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// 工具项单击事件处理委托
    /// </summary>
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>
    /// 工具项单击事件参数
    /// </summary>
    public class ItemClickEventArgs : EventArgs
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        /// <summary>
        /// 被单击的工具项
        /// </summary>
        public BarItem Item { get; private set; }
    }

    /// <summary>
    /// 工具项基类：一个工具项对应一个 Windows Forms 控件
    /// </summary>
    public abstract class BarItem : Component
    {
        private string caption = string.Empty;
        private bool enabled = true;
        private Control control;

        /// <summary>
        /// 标题
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value ?? string.Empty;
                if (control != null) UpdateControl(control);
                if (Changed != null) Changed();
            }
        }

        /// <summary>
        /// 附加数据
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                if (control != null) control.Enabled = value;
            }
        }

        /// <summary>
        /// 单击事件
        /// </summary>
        public event ItemClickEventHandler ItemClick;

        /// <summary>
        /// 标题或大小改变时通知所在容器重新布局
        /// </summary>
        internal Action Changed;

        /// <summary>
        /// 显示本工具项的控件（首次使用时创建）
        /// </summary>
        internal Control Control
        {
            get
            {
                if (control == null)
                {
                    control = CreateControl();
                    control.Enabled = enabled;
                    UpdateControl(control);
                }
                return control;
            }
        }

        /// <summary>
        /// 触发单击事件
        /// </summary>
        internal void PerformClick()
        {
            if (enabled && ItemClick != null) ItemClick(this, new ItemClickEventArgs(this));
        }

        /// <summary>
        /// 创建显示控件
        /// </summary>
        internal abstract Control CreateControl();

        /// <summary>
        /// 把标题等写到显示控件
        /// </summary>
        internal virtual void UpdateControl(Control c)
        {
            c.Text = caption;
            c.Width = TextRenderer.MeasureText(caption, c.Font).Width + 24;
        }
    }

    /// <summary>
    /// 按钮项
    /// </summary>
    public class BarButtonItem : BarItem
    {
        internal override Control CreateControl()
        {
            Button btn = new Button();
            btn.Height = 28;
            btn.Click += delegate { PerformClick(); };
            return btn;
        }
    }

    /// <summary>
    /// 静态文字项
    /// </summary>
    public class BarStaticItem : BarItem
    {
        internal override Control CreateControl()
        {
            Label lbl = new Label();
            lbl.Height = 24;
            lbl.TextAlign = ContentAlignment.MiddleLeft;
            return lbl;
        }
    }

    /// <summary>
    /// 编辑项：EditValue 为 bool 时显示复选框，否则显示文本框
    /// </summary>
    public class BarEditItem : BarItem
    {
        private object editValue;
        private CheckBox chk;
        private TextBox txt;

        /// <summary>
        /// 编辑值
        /// </summary>
        public object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                if (chk != null) chk.Checked = value is bool && (bool)value;
                if (txt != null) txt.Text = Convert.ToString(value);
                if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 编辑值改变事件
        /// </summary>
        public event EventHandler EditValueChanged;

        internal override Control CreateControl()
        {
            Panel pnl = new Panel();
            pnl.Height = 24;
            Label lbl = new Label();
            lbl.TextAlign = ContentAlignment.MiddleLeft;
            lbl.Location = new Point(0, 0);
            lbl.Height = 24;
            pnl.Controls.Add(lbl);
            // The kind of editor is fixed when the control is first built, from the type EditValue
            // has then: a bool gives a check box, anything else, null included, a text box; in
            // DevExpress the item's Edit repository item chooses the editor.
            if (editValue is bool)
            {
                chk = new CheckBox();
                chk.Checked = (bool)editValue;
                chk.Size = new Size(18, 24);
                chk.CheckedChanged += delegate { EditValue = chk.Checked; };
                pnl.Controls.Add(chk);
            }
            else
            {
                txt = new TextBox();
                txt.Text = Convert.ToString(editValue);
                txt.Size = new Size(40, 22);
                txt.Leave += delegate { EditValue = txt.Text; };
                txt.KeyDown += delegate (object s, KeyEventArgs e) { if (e.KeyCode == Keys.Enter) EditValue = txt.Text; };
                pnl.Controls.Add(txt);
            }
            return pnl;
        }

        internal override void UpdateControl(Control c)
        {
            Control lbl = c.Controls[0];
            Control editor = c.Controls[1];
            lbl.Text = Caption;
            lbl.Width = TextRenderer.MeasureText(Caption, lbl.Font).Width + 4;
            editor.Location = new Point(lbl.Width, 1);
            c.Width = lbl.Width + editor.Width + 4;
        }
    }

    /// <summary>
    /// 工具项链接集合：加入工具项时通知所在容器重新布局
    /// </summary>
    public class BarItemLinkCollection : Collection<BarItem>
    {
        private readonly Action changed;

        internal BarItemLinkCollection(Action changed)
        {
            this.changed = changed;
        }

        /// <summary>
        /// Items are held directly here, so adding one item twice gives two entries that share its
        /// single control; DevExpress adds a separate BarItemLink for each addition.
        /// </summary>
        protected override void InsertItem(int index, BarItem item)
        {
            base.InsertItem(index, item);
            item.Changed += changed;
            changed();
        }
    }
}
