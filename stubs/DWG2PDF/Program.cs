// Stand-in for the DWG-to-PDF converter (not the real converter, which renders CAD drawings to PDF and is not
// part of this program): opens one window captioned DWG转PDF that says so. It converts nothing.
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// DWG转PDF 工具（替身）入口
/// </summary>
public static class Program
{
    /// <summary>
    /// 显示说明窗口
    /// </summary>
    [STAThread]
    public static void Main()
    {
        Application.EnableVisualStyles();
        Form frm = new Form { Text = "DWG转PDF", ClientSize = new Size(420, 120), StartPosition = FormStartPosition.CenterScreen };
        frm.Controls.Add(new Label
        {
            Dock = DockStyle.Fill,
            TextAlign = ContentAlignment.MiddleCenter,
            Text = "本窗口代替 DWG转PDF 转换工具。\r\n该工具（将 CAD 图纸转换为 PDF）不属于本程序，此处不做转换。"
        });
        Application.Run(frm);
    }
}
