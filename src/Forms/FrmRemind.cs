/*
 * A small top-most reminder window that appears in the bottom-right corner of the primary screen
 * without taking focus. Show sets the texts, size and timings, places the window and starts a 40
 * ms timer. On each tick the timer moves through three steps by elapsed clock time: fade in, stay,
 * then fade out and close. NextStep advances the step and restarts the clock for the next step,
 * and closing the form disposes the timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZBTools
{
    /// <summary>
    /// 屏幕右下角的提醒窗口（保存提醒）：渐显、停留、渐隐后自动关闭
    /// </summary>
    public class FrmRemind : Form
    {
        /// <summary>
        /// 显示方式
        /// </summary>
        public enum ShowWay
        {
            /// <summary>
            /// 渐显渐隐
            /// </summary>
            Fade
        }

        /// <summary>
        /// Tick period in milliseconds (about 25 updates a second); the fades are driven by
        /// measured time, so this value sets only how smooth they look.
        /// </summary>
        private const int TimerInterval = 40;

        private Label lblText;
        private Timer m_timer;
        private int m_showSpeed;
        private int m_standbyTime;
        private int m_closeSpeed;
        private int m_step = 0;
        /// <summary>
        /// Start time of the current step; all three steps measure their progress from this value,
        /// not by counting ticks.
        /// </summary>
        private DateTime m_stepStart;

        public FrmRemind()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblText = new Label();
            m_timer = new Timer();
            SuspendLayout();

            lblText.Dock = DockStyle.Fill;
            lblText.Padding = new Padding(12);
            lblText.Font = new Font(Font.FontFamily, 11F);
            lblText.TextAlign = ContentAlignment.MiddleCenter;

            m_timer.Interval = TimerInterval;
            m_timer.Tick += m_timer_Tick;

            Controls.Add(lblText);
            BackColor = Color.LightYellow;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            FormClosed += (s, e) => m_timer.Dispose();
            ResumeLayout(false);
        }

        /// <summary>
        /// 不抢占当前窗口的焦点
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            // Lets the top-most reminder appear over the user's work without taking the focus away
            // from the active window.
            get { return true; }
        }

        /// <summary>
        /// 在屏幕右下角显示提醒窗口；标题和内容为空时显示保存工程的提醒。时间单位为毫秒
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="text">内容</param>
        /// <param name="way">显示方式</param>
        /// <param name="width">窗口宽度</param>
        /// <param name="height">窗口高度</param>
        /// <param name="showSpeed">出现用时</param>
        /// <param name="standbyTime">停留时间</param>
        /// <param name="closeSpeed">消失用时</param>
        public void Show(string title, string text, ShowWay way, int width, int height, int showSpeed, int standbyTime, int closeSpeed)
        {
            Text = string.IsNullOrEmpty(title) ? "保存提醒" : title;
            lblText.Text = string.IsNullOrEmpty(text) ? "请及时保存投标项目，以免数据丢失！" : text;
            m_showSpeed = showSpeed;
            m_standbyTime = standbyTime;
            m_closeSpeed = closeSpeed;

            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Size = new Size(width, height);
            // WorkingArea leaves out the taskbar, so a 300 by 120 window on a 1920 by 1040 working
            // area is placed at (1620, 920), flush with the corner above the taskbar.
            Location = new Point(area.Right - width, area.Bottom - height);
            // The window starts fully transparent so it does not flash at full opacity before the
            // first tick fades it in.
            Opacity = 0;
            Show();

            m_step = 0;
            m_stepStart = DateTime.Now;
            m_timer.Start();
        }

        private void m_timer_Tick(object sender, EventArgs e)
        {
            // Because the time is measured on each tick, a late tick does not slow the fade; the
            // opacity jumps to where the clock says it should be.
            double elapsed = (DateTime.Now - m_stepStart).TotalMilliseconds;
            switch (m_step)
            {
                case 0: // 渐显
                    // A fade-in time of zero or less skips the fade and avoids dividing by zero
                    // below.
                    if (m_showSpeed <= 0 || elapsed >= m_showSpeed)
                    {
                        Opacity = 1;
                        NextStep();
                    }
                    else
                    {
                        // For example, a fade-in time of 500 ms at 200 ms elapsed gives opacity
                        // 0.4.
                        Opacity = elapsed / m_showSpeed;
                    }
                    break;
                case 1: // 停留
                    if (elapsed >= m_standbyTime) NextStep();
                    break;
                default: // 渐隐后关闭
                    if (m_closeSpeed <= 0 || elapsed >= m_closeSpeed)
                    {
                        m_timer.Stop();
                        Close();
                    }
                    else
                    {
                        // For example, a fade-out time of 1000 ms at 250 ms elapsed gives opacity
                        // 0.75; a fade-out time of zero or less closes the window at once.
                        Opacity = 1 - elapsed / m_closeSpeed;
                    }
                    break;
            }
        }

        private void NextStep()
        {
            // With a 500 ms fade-in, 3000 ms stay and 1000 ms fade-out, the window closes about
            // 4.5 seconds after Show.
            m_step++;
            m_stepStart = DateTime.Now;
        }
    }
}
