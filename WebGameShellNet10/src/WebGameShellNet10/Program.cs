/*
 * Starts the game shell. It installs exception handlers, reads the configuration, builds the
 * per-game data folder and deletes leftover old executables. It then checks for a newer exe and
 * for a missing or changed flash.dat before showing the main web window. AllConfig.Init has to run
 * before the data folder is built from GAMENAMESIMPLE and before the flash check, because
 * StartupTests shows that Init fills the flash URLs and MD5. The auto-start listener is started on
 * the form before the message loop and cleared once Application.Run returns.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace WebGameShellNet10
{
    static class Program
    {
        public readonly static string COMPANY_NAME = "aldania";
        public static string appPath;
        public static string appPathName;
        public static string appDataPath;

        [STAThread]
        static void Main()
        {
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            // WinForms only accepts this mode before any window is created. CatchException sends
            // UI-thread exceptions to the ThreadException handler instead of the default dialog.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // flash.dat and the old exe files are looked up in this folder.
            appPath = Application.StartupPath;
            appPathName = Application.ExecutablePath;
            AllConfig.Init();
            // Example: game "g" gives %APPDATA%\aldania\g, the root for the notice folders.
            appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), COMPANY_NAME);
            appDataPath = Path.Combine(appDataPath, AllConfig.GAMENAMESIMPLE);
            Tool.RemoveAllOldExe();
            // StartupTests shows that 1 means the served MD5 differs from this exe's. The user is
            // sent to the first update URL, and startup goes on with the current exe.
            if (Tool.CheckUpdate() == 1)
            {
                MessageBox.Show("发现新版本，请下载更新", AllConfig.GAMEFULLNAME);
                Tool.OpenUrlOutside(Tool.UPDATE_EXE_URLS[0]);
            }
            // With no flash mirrors configured, the download check is skipped entirely.
            if (FlashCheckTool.UPDATE_FLASH_URLS != null && FlashCheckTool.NeedDownloadFlash())
            {
                FormFlashDownload flashDownload = new FormFlashDownload();
                // The error is shown only when the dialog failed and gave a reason; the window
                // opens either way.
                if (flashDownload.ShowDialog() != DialogResult.Yes && flashDownload.ErrString != null)
                {
                    MessageBox.Show(flashDownload.ErrString, AllConfig.GAMEFULLNAME);
                }
            }
            FormNormalWeb form = new FormNormalWeb();
            // The listener threads are foreground threads: Clear ends them once the window loop ends.
            AutoStartGameTool autoStart = new AutoStartGameTool();
            autoStart.StartWait(form, AllConfig.GAMENAMESIMPLE, AllConfig.AGENT, (int)NetPortUseEnum.AUTOSTART_WSH_XIYOU);
            form.DoShow(null, new Uri(AllConfig.STARTURL));
            Application.Run(form);
            autoStart.Clear();
        }
        //catch win from thread user
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        { }
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        { }
    }
}
