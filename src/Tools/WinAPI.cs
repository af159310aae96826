using System.Runtime.InteropServices;

namespace ZBTools
{
    /// <summary>
    /// Windows API
    /// </summary>
    public static class WinAPI
    {
        /// <summary>
        /// 将窗口设为前台窗口
        /// </summary>
        [DllImport("user32.dll")] public static extern bool SetForegroundWindow(int hwnd);
    }
}
