/*
 * Starts the main form, passing the first command-line argument as the project file to open when
 * one is given.
 */
using System;
using System.Windows.Forms;

namespace ZBTools
{
    /// <summary>
    /// 程序入口
    /// </summary>
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点，参数为双击打开的工程文件(.YMTF)
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(args.Length > 0 ? new TBFrm(args[0]) : new TBFrm());
        }
    }
}
