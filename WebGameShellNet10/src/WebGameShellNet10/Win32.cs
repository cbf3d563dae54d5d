/*
 * Imports one user32 function through P/Invoke; callers pass the handle of the window to raise.
 */
using System;
using System.Runtime.InteropServices;

namespace WebGameShellNet10
{
    public class Win32
    {
        //! 切换到窗口并激活
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
    }
}
