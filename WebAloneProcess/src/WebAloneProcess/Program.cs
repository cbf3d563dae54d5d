/*
 * Entry point for a helper process started by a host. It needs three arguments (a name, the host's
 * process id and a start URL) and shows a message and returns when fewer are given. It stores
 * these and the derived paths in static fields that the form reads later, installs handlers that
 * catch unhandled exceptions and do nothing with them, and then runs the form.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace WebAloneProcess
{
    static class Program
    {
        public readonly static string COMPANY_NAME = "aldania";
        public static string GAMENAMESIMPLE = "";//不一定游戏，主要以进程所属。
        /// <summary>
        /// 0 means no host: the form then skips both the notice channel and the host check.
        /// </summary>
        public static int hostProcessId = 0;
        public static string initUrl = null;
        public static string appPath;
        public static string appPathName;
        public static string appDataPath;

        [STAThread]
        static void Main(string[] args)
        {
            if (args == null || args.Length < 3)
            {
                MessageBox.Show("请勿直接运行次程序");
                Application.Exit();
                return;
            }
            GAMENAMESIMPLE = args[0];
            // args[1] must parse as an integer; otherwise this throws before the exception
            // handlers below are installed.
            hostProcessId = int.Parse(args[1]);
            initUrl = args[2];
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            // Must run before any control is created, or it throws; CatchException sends UI-thread
            // exceptions to the empty ThreadException handler, so the form keeps running.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            appPath = Application.StartupPath;
            appPathName = Application.ExecutablePath;
            // Example: name "g" gives %APPDATA%\aldania\g, the root for the notice folders.
            appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), COMPANY_NAME);
            appDataPath = Path.Combine(appDataPath, GAMENAMESIMPLE);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormWebAlone());
        }
        //catch win from thread user
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        { }
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        { }
       
    }
}
