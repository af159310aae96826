/*
 * Fetches the dongle's credit-library data on the progress dialog's worker and writes it into the
 * project's display values. The constructor only wires Run into the form's progress dialog, so
 * nothing happens until that dialog is shown. The lists it hands out stay empty until Run
 * succeeds, and the returned XML is the form's own project document, updated in place. Failures
 * are reported only through functionEvent, never thrown.
 */
using System;
using System.Collections;
using System.Xml;
using ZBTools.BLL;

namespace ZBTools
{
    /// <summary>
    /// 获取企业资料库的线程状态标志
    /// </summary>
    public class StartEventArgs : EventArgs
    {
        /// <summary>
        /// 线程是否正在执行
        /// </summary>
        public static bool runAsynFlagArgs;

        /// <summary>
        /// 获取是否成功
        /// </summary>
        public static bool successOrNotFlag;
    }

    /// <summary>
    /// 获取企业资料库出错时的通知
    /// </summary>
    /// <param name="message">错误原因</param>
    /// <param name="success">是否成功</param>
    public delegate void StarterEventHandler(string message, bool success);

    /// <summary>
    /// 在进度条对话框的后台线程上获取加密锁的企业资料库数据，并保存到工程的显示值中
    /// </summary>
    public class Starter
    {
        /// <summary>
        /// 执行过程中出错时触发
        /// </summary>
        public event StarterEventHandler functionEvent;

        private readonly TBFrm m_form;
        private readonly string[] m_names;
        private readonly string[] m_oldValues;
        private readonly ArrayList m_arrName;
        private readonly ArrayList m_arrValue;

        /// <summary>
        /// 构造函数。输出参数在获取成功后装有更新后的显示名称、值；工程XML就地更新
        /// </summary>
        /// <param name="form">主窗体</param>
        /// <param name="names">要获取的显示名称</param>
        /// <param name="arrName">显示名称列表</param>
        /// <param name="arrValue">显示值列表</param>
        /// <param name="oldValues">原有的值，顺序同names</param>
        /// <param name="prjXml">工程XML</param>
        public Starter(TBFrm form, ArrayList names, out ArrayList arrName, out ArrayList arrValue, ref string[] oldValues, out XmlDocument prjXml)
        {
            m_form = form;
            // Copies the names into an array, so later changes to the caller's ArrayList do not
            // affect the run.
            m_names = (string[])names.ToArray(typeof(string));
            m_oldValues = oldValues;
            m_arrName = arrName = new ArrayList();
            m_arrValue = arrValue = new ArrayList();
            prjXml = form.g_strXmlPrj;

            // Only registers the work; the caller must show frmProgress for Run to execute.
            form.frmProgress.Work = Run;
        }

        /// <summary>
        /// 后台线程：获取企业XML，计算各项值并保存
        /// </summary>
        private void Run(FrmProgressBar fpb)
        {
            string reason = "";
            try
            {
                fpb.MinValue = 0;
                fpb.MaxValue = 100;
                fpb.CurrentValue = 0;
                fpb.Info = "正在获取诚信库数据......";

                TBBLL tbBll = new TBBLL();
                string qyXml;
                if (!tbBll.VaildateCertUnit(out qyXml))
                {
                    reason = "该加密锁没有招标服务类别的诚信库数据。";
                }
                else
                {
                    fpb.CurrentValue = 30;
                    // values is indexed in step with m_names, so it must hold at least one entry
                    // per name.
                    string[] values = tbBll.GetCertUnitValues(m_names, qyXml, m_oldValues);
                    fpb.Info = "正在保存诚信库数据......";
                    for (int i = 0; i < m_names.Length; i++)
                    {
                        m_form.SetValueByDisplayName(m_names[i], values[i]);
                        // Progress rises from 30 to 100 in integer steps; with four names the bar
                        // reads 47, 65, 82 and 100.
                        fpb.CurrentValue = 30 + 70 * (i + 1) / m_names.Length;
                    }
                    // Readonly fields cannot be passed by ref outside a constructor, so locals are
                    // used instead. They refer to the same lists the constructor handed out, and
                    // SplitSeralValue appends every display value to them.
                    ArrayList names = m_arrName, vals = m_arrValue;
                    m_form.SplitSeralValue(m_form.SerialValueFromXml(), ref names, ref vals);
                }
            }
            catch (Exception err)
            {
                reason = "获取诚信库数据失败：" + err.Message;
            }

            if (reason != "")
            {
                // The delegate is copied before the null check so an unsubscribe in between cannot
                // null it. The event fires only on failure, always with success false.
                StarterEventHandler handler = functionEvent;
                if (handler != null) handler(reason, false);
            }
        }
    }
}
