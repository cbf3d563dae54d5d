using System;
using System.Windows.Forms;
using System.IO;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace WebAloneProcess
{
    public class Tool
    {
        #region 释放工作集
        /// <summary>
        /// SetLastError keeps the Win32 error code for Marshal.GetLastWin32Error after these calls.
        /// </summary>
        [DllImport("KERNEL32.DLL", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        internal static extern bool SetProcessWorkingSetSize(IntPtr pProcess, //要释放的进程句柄
                int dwMinimumWorkingSetSize,
                int dwMaximumWorkingSetSize);
        [DllImport("KERNEL32.DLL", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        internal static extern IntPtr GetCurrentProcess();//得到本进程句柄
        #endregion

        #region win32 窗口风格
        public const int WS_CLIPCHILDREN = 0x02000000;//setparent child window clear margin core point
        public const int WS_MINIMIZEBOX = 0x00020000;//最小化按钮
        public const int WS_MAXIMIZEBOX = 0x00010000;//最大化按钮
        public const int WS_SYSMENU = 0x00080000;// 标题栏上创建窗口菜单框
        public const int CS_DBLCLKS = 0x0008;//Parent class style,macro not support双击屏蔽
        #endregion

        /// <summary>
        /// Only absolute http or https URLs are passed to the shell, which opens them in the
        /// default handler. Other schemes and any failure return silently.
        /// </summary>
        public static void OpenUrlOutside(String url)
        {
            try
            {
                Uri target;
                if (!Uri.TryCreate(url, UriKind.Absolute, out target)
                    || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }
                System.Diagnostics.Process.Start(target.AbsoluteUri);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Returns 32 uppercase hex characters: BitConverter gives "AB-CD-...", and the dashes are
        /// removed.
        /// </summary>
        public static string GetFileMD5(string path)
        {
            MD5 md5 = MD5.Create();
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            byte[] hash = md5.ComputeHash(fileStream);
            fileStream.Close();
            return BitConverter.ToString(hash).Replace("-", "");
        }
        public static string GetMemMD5(Byte[] data)
        {
            MD5 md5 = MD5.Create();
            MemoryStream ms = new MemoryStream(data);
            byte[] hash = md5.ComputeHash(ms);
            ms.Close();
            return BitConverter.ToString(hash).Replace("-", "");
        }
        /// <summary>
        /// The first match is returned as it stands in the page. The "classname" attribute is compared
        /// as one whole string, so an element with several classes matches only when the full value
        /// equals className. With no match, a new empty element created from doc is returned, never null.
        /// </summary>
        public static  HtmlElement GetElementsByClassName(HtmlDocument doc, string className)
        {
            HtmlElementCollection hcc = doc.All;
            HtmlElement retEle = doc.CreateElement("");
            foreach (HtmlElement hc in hcc)
            {
                if (hc.GetAttribute("classname") == className)
                    return hc;
            }

            return retEle;
        }

    }
}
