/*
 * A modal progress dialog that hands its work either to Callback or to Work once it is shown. Work
 * runs on the BackgroundWorker, and its end or its exception is passed back to the UI thread to
 * close the dialog with OK or Cancel. Stop closes it with Abort. The value and label setters may
 * be called from the worker thread, because OnUI moves each update onto the thread that built the
 * form. The Progress event lets the caller supply label text: code 0 with the value and maximum,
 * -1 when shown, and -2 after an error.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ZBTools
{
    /// <summary>
    /// 进度条对话框。显示后在后台线程上执行工作，工作结束返回OK，出现异常返回Cancel，用户终止返回Abort。
    /// </summary>
    public class FrmProgressBar : Form
    {
        /// <summary>
        /// 获取提示信息的委托。num 0：进度值 n / nCountByPage；-1：获取提示；-2：异常信息
        /// </summary>
        public delegate string ProgressEventHandler(int num, int n, int nCountByPage);

        /// <summary>
        /// 向调用者获取标签上显示的提示信息
        /// </summary>
        public event ProgressEventHandler Progress;

        /// <summary>
        /// 对话框显示后回调的委托（在界面线程上执行）
        /// </summary>
        public delegate void ProgressCallback(ProgressBar progressBar, Label label);

        /// <summary>
        /// 对话框显示后调用一次；由它自己启动 background
        /// </summary>
        public ProgressCallback Callback;

        /// <summary>
        /// 对话框的工作，在 background 线程上执行
        /// </summary>
        public Action<FrmProgressBar> Work;

        private readonly BackgroundWorker m_background = new BackgroundWorker();
        /// <summary>
        /// Recorded at construction, so the form must be built on the UI thread that will run it.
        /// OnUI compares against this id to decide whether it must marshal.
        /// </summary>
        private readonly int m_uiThreadId;
        private string m_exception = "";
        private int m_maxValue = 100;
        /// <summary>
        /// Set on FormClosed so that a late completion from the worker cannot change DialogResult
        /// after the dialog has gone.
        /// </summary>
        private bool m_closed = false;

        private Label lblInfo;
        private ProgressBar progressBar;
        private Label lblMessage;
        private Label lblPercent;
        private Button btnStop;

        public FrmProgressBar()
        {
            m_uiThreadId = Thread.CurrentThread.ManagedThreadId;
            InitializeComponent();
            m_background.WorkerSupportsCancellation = true;
            m_background.DoWork += background_DoWork;
        }

        /// <summary>
        /// 执行工作的后台线程
        /// </summary>
        public BackgroundWorker background
        {
            get { return m_background; }
        }

        /// <summary>
        /// 工作失败的原因
        /// </summary>
        public string Exception
        {
            get { return m_exception; }
        }

        /// <summary>
        /// 进度最大值（可在工作线程中设置）
        /// </summary>
        public int MaxValue
        {
            set
            {
                m_maxValue = value;
                // The maximum is kept at or above the minimum: with Minimum 10, setting 5 gives
                // Maximum 10. The raw 5 is still kept in m_maxValue and passed to the Progress
                // handler.
                OnUI(() => progressBar.Maximum = Math.Max(value, progressBar.Minimum));
            }
        }

        /// <summary>
        /// 进度最小值（可在工作线程中设置）
        /// </summary>
        public int MinValue
        {
            set { OnUI(() => progressBar.Minimum = Math.Min(value, progressBar.Maximum)); }
        }

        /// <summary>
        /// 当前进度值（可在工作线程中设置）
        /// </summary>
        public int CurrentValue
        {
            set
            {
                OnUI(() =>
                {
                    // The value is clamped into the bar's range, because ProgressBar.Value throws
                    // outside Minimum..Maximum. With 0..100, setting 150 shows 100, but the
                    // handler still receives 150.
                    progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(value, progressBar.Maximum));
                    string msg = AskMessage(0, value, m_maxValue);
                    if (msg != "") lblMessage.Text = msg;
                });
            }
        }

        /// <summary>
        /// 提示信息（可在工作线程中设置）
        /// </summary>
        public string Info
        {
            set { OnUI(() => lblInfo.Text = value); }
        }

        /// <summary>
        /// 百分比信息（可在工作线程中设置）
        /// </summary>
        public string PercentInfo
        {
            set { OnUI(() => lblPercent.Text = value); }
        }

        private void InitializeComponent()
        {
            lblInfo = new Label();
            progressBar = new ProgressBar();
            lblMessage = new Label();
            lblPercent = new Label();
            btnStop = new Button();
            SuspendLayout();

            lblInfo.Location = new Point(12, 12);
            lblInfo.Size = new Size(400, 40);
            lblInfo.Text = "请稍候......";

            progressBar.Location = new Point(12, 58);
            progressBar.Size = new Size(400, 23);
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;

            lblMessage.Location = new Point(12, 88);
            lblMessage.Size = new Size(320, 20);

            lblPercent.Location = new Point(332, 88);
            lblPercent.Size = new Size(80, 20);
            lblPercent.TextAlign = ContentAlignment.TopRight;

            btnStop.Location = new Point(337, 114);
            btnStop.Size = new Size(75, 25);
            btnStop.Text = "停止";
            btnStop.Click += btnStop_Click;

            ClientSize = new Size(424, 150);
            Controls.Add(lblInfo);
            Controls.Add(progressBar);
            Controls.Add(lblMessage);
            Controls.Add(lblPercent);
            Controls.Add(btnStop);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "处理进度";
            Shown += FrmProgressBar_Shown;
            FormClosed += (s, e) => m_closed = true;
            ResumeLayout(false);
        }

        /// <summary>
        /// 在界面线程上执行；窗体已关闭或句柄已销毁时忽略
        /// </summary>
        private void OnUI(MethodInvoker action)
        {
            // The disposal check runs when the action actually executes, since a form can be
            // disposed between BeginInvoke queueing the call and the UI thread running it.
            MethodInvoker safe = () =>
            {
                if (!IsDisposed) action();
            };
            if (Thread.CurrentThread.ManagedThreadId == m_uiThreadId)
            {
                safe();
                return;
            }
            // From another thread, updates are dropped before the window handle exists or after
            // disposal, because BeginInvoke needs a live handle.
            if (IsDisposed || !IsHandleCreated) return;
            try
            {
                BeginInvoke(safe);
            }
            catch (InvalidOperationException)
            {
                // 窗体句柄已销毁
            }
        }

        /// <summary>
        /// 向调用者获取提示信息，没有则返回空串
        /// </summary>
        private string AskMessage(int num, int n, int nCountByPage)
        {
            // The handler is copied to a local first, so a subscriber removed on another thread
            // cannot make it null between the check and the call; a null result is treated as "".
            ProgressEventHandler handler = Progress;
            if (handler == null) return "";
            return handler(num, n, nCountByPage) ?? "";
        }

        private void FrmProgressBar_Shown(object sender, EventArgs e)
        {
            string hint = AskMessage(-1, 0, 0);
            if (hint != "") lblInfo.Text = hint;

            // Callback takes priority over Work and must start background itself if it wants Work
            // to run. With neither set, the dialog closes at once with OK.
            if (Callback != null)
            {
                Callback(progressBar, lblInfo);
            }
            else if (Work != null)
            {
                m_background.RunWorkerAsync();
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void background_DoWork(object sender, DoWorkEventArgs e)
        {
            // Every exception is caught here and passed to the UI thread, so the result is always
            // delivered through DialogResult rather than through RunWorkerCompleted.
            System.Exception error = null;
            try
            {
                Action<FrmProgressBar> work = Work;
                if (work != null) work(this);
            }
            catch (System.Exception ex)
            {
                error = ex;
            }
            // 在对话框自己的界面线程上结束对话框
            OnUI(() =>
            {
                // 已经关闭的对话框不再处理
                if (m_closed || !Visible || DialogResult != DialogResult.None) return;
                if (error != null)
                {
                    // The message is stored before the -2 query and before DialogResult is set, so
                    // both the handler and the caller after ShowDialog can read it through
                    // Exception.
                    m_exception = error.Message;
                    string msg = AskMessage(-2, 0, 0);
                    if (msg != "") lblInfo.Text = msg;
                    DialogResult = DialogResult.Cancel;
                }
                else
                {
                    DialogResult = DialogResult.OK;
                }
            });
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            // CancelAsync only sets CancellationPending, so Work keeps running until it checks
            // background.CancellationPending. The dialog returns Abort at once, and the guard in
            // background_DoWork ignores the later completion.
            if (m_background.IsBusy) m_background.CancelAsync();
            DialogResult = DialogResult.Abort;
        }
    }
}
