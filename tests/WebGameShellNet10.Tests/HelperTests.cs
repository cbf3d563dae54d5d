using System.Diagnostics;
using System.IO;
using System.Reflection;
using ExtendedWebBrowser;
using WebAloneProcess;
using Xunit;

namespace WebGameShellNet10.Tests
{
    public class HelperTests
    {
        [Fact]
        public void HelperForwardsClientCommandsToTheHostAsNotices()
        {
            WebAloneProcess.Program.hostProcessId = Process.GetCurrentProcess().Id;
            WebAloneProcess.Program.appDataPath = Shell.NewTempDir();
            // The host's watch makes this folder.
            string noticeDir = Path.Combine(WebAloneProcess.Program.appDataPath, "crossnotice", WebAloneProcess.Program.hostProcessId.ToString());
            Directory.CreateDirectory(noticeDir);
            using (FormWebAlone form = new FormWebAlone())
            {
                form.Show();
                // The form sets up its noticer asynchronously, so the test pumps messages until it
                // exists before opening anything.
                Assert.True(Shell.PumpUntil(() => form.hostNoticer != null));
                object browser = typeof(FormWebAlone).GetField("mainWebBrowser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                MethodInfo open = typeof(WebBrowserEx).GetMethod("OnNewWindow3", BindingFlags.NonPublic | BindingFlags.Instance);

                string url = "http://127.0.0.1/client_command?server=7&playername=P";
                open.Invoke(browser, new object[] { new WebBrowserNewWindowEventArgs(url, false) });
                string[] notices = Directory.GetFiles(noticeDir, "*.cpa");
                Assert.Single(notices);
                Assert.Equal(url, File.ReadAllText(notices[0]));

                open.Invoke(browser, new object[] { new WebBrowserNewWindowEventArgs("http://localhost/client_command?server=8", false) });
                Assert.Single(Directory.GetFiles(noticeDir, "*.cpa"));
            }
        }
    }
}
