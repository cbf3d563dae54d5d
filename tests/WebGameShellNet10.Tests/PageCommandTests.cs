using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace WebGameShellNet10.Tests
{
    public class PageCommandTests
    {
        const string Command = "http://127.0.0.1/client_command?";

        [Fact]
        public void PageCommandsDriveTheTitleWindowAndBrowser()
        {
            PageBrowser browser = new PageBrowser();
            using (FormNormalWeb form = Shell.NewForm(browser))
            {
                // The command is cancelled so that no new window opens, and the title takes the
                // form FULLNAME-server:player.
                Assert.True(browser.Open(Command + "server=7&playername=P").Cancel);
                Assert.Equal(AllConfig.GAMEFULLNAME + "-7:P", form.Text);

                // Xvfb has no window manager to maximize the window, and Mono reads the state back
                // from it: the state that the form asked for is Mono's own window_state.
                FieldInfo askedState = typeof(Form).GetField("window_state", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.Equal(FormWindowState.Normal, form.WindowState);
                browser.Open(Command + "screen=full");
                Assert.Equal(FormWindowState.Maximized, askedState.GetValue(form));

                // A bubble with condition 0 is accepted and parsing goes on; a malformed one stops
                // the parsing, and the pairs before it stay applied.
                browser.Open(Command + "bubble=T|M|3000|1|0&server=8");
                Assert.Equal(AllConfig.GAMEFULLNAME + "-8:P", form.Text);
                browser.Open(Command + "server=9&bubble=T|M&playername=Q");
                // server=9 is applied before the malformed bubble, and playername=Q after it is
                // never reached, so the player stays P.
                Assert.Equal(AllConfig.GAMEFULLNAME + "-9:P", form.Text);

                // Not a client command on 127.0.0.1: it goes outside and changes nothing here.
                browser.Open("http://localhost/client_command?server=5");
                Assert.Equal(AllConfig.GAMEFULLNAME + "-9:P", form.Text);

                // This sets the browser's Url to the start page, the state in which the test
                // expects refresh=2 to dispose of the current browser.
                browser.Loaded(AllConfig.STARTURL);
                browser.Open(Command + "refresh=2");
                Assert.True(browser.IsDisposed);
            }
        }

        [Fact]
        public void RestartStartsTheResHelperFromTheDataFolder()
        {
            PageBrowser browser = new PageBrowser();
            using (FormNormalWeb form = Shell.NewForm(browser))
            {
                // The data folder does not exist yet; the first restart is expected to create it.
                Program.appDataPath = Path.Combine(Program.appDataPath, "data");
                browser.Open(Command + "restart=1");
                Assert.True(Directory.Exists(Program.appDataPath));

                string helper = Path.Combine(Program.appDataPath, "helperupdate.exe");
                string started = Path.Combine(Program.appDataPath, "started.txt");
                // The helper is a shell script that writes its arguments to started.txt. chmod
                // makes it executable, so this test needs a Unix-like host.
                File.WriteAllText(helper, "#!/bin/sh\necho \"$@\" > '" + started + "'\n");
                Process.Start("chmod", "+x " + helper).WaitForExit();
                browser.Open(Command + "restart=1");
                Assert.True(Shell.PumpUntil(() => File.Exists(started) && File.ReadAllText(started) != ""));
                // The helper receives the game name and the agent, joined by one space.
                Assert.Equal(AllConfig.GAMENAMESIMPLE + " " + AllConfig.GAMENAMESIMPLEAGENT, File.ReadAllText(started).Trim());
            }
        }

        [Fact]
        public void ClosingTheWindowOnlyHidesItOrPopsTheMenu()
        {
            using (FormNormalWeb form = Shell.NewForm(new PageBrowser()))
            {
                // With CloseWinButHide off, closing neither disposes nor hides the window.
                form.Close();
                Assert.False(form.IsDisposed);
                Assert.True(form.Visible);

                // The flag is static, so it is reset in finally to keep later tests on the
                // default.
                Tool.CloseWinButHide = true;
                try
                {
                    form.Close();
                    Assert.False(form.IsDisposed);
                    Assert.False(form.Visible);
                }
                finally
                {
                    Tool.CloseWinButHide = false;
                }
            }
        }
    }
}
