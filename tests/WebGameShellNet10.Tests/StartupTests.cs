/*
 * Checks the steps that Main runs before the window appears: reading the shipped allconfig,
 * deleting leftover .exeold files, and the exe update check against a CDN and an origin file
 * served by LocalServer. It also checks the flash.dat download dialog, which tries its mirrors in
 * order and verifies the MD5. Each test points Program's static paths at a new temporary folder
 * first.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace WebGameShellNet10.Tests
{
    public class StartupTests
    {
        [Fact]
        public void InitReadsTheShippedAllconfig()
        {
            AllConfig.Init();

            Assert.Equal("http://127.0.0.1:8000/update4/xiyou/xiyou_1.txt", AllConfig.UPDATEURLORG4);
            Assert.Equal("http://127.0.0.1:8000/cdn4/xiyou1/xiyou_1.txt", AllConfig.UPDATEURLCDN4);
            Assert.Equal("本地《西游》", AllConfig.GAMEFULLNAME);
            Assert.Equal(new Size(1280, 800), AllConfig.STARTWINSIZE);
            Assert.Equal(new[] { "http://127.0.0.1:8000/flash.dat" }, FlashCheckTool.UPDATE_FLASH_URLS);
            Assert.Equal("77f2f181a2123f42d0bd56c76628453e", FlashCheckTool.UPDATE_FLASH_MD5);
        }

        [Fact]
        public void RemoveAllOldExeDeletesOnlyExeoldFiles()
        {
            Program.appPath = Shell.NewTempDir();
            foreach (string name in new[] { "Game.exeold", "Game.exe", "flash.dat" })
            {
                File.WriteAllText(Path.Combine(Program.appPath, name), name);
            }
            Tool.RemoveAllOldExe();
            Assert.False(File.Exists(Path.Combine(Program.appPath, "Game.exeold")));
            // Only Game.exe and flash.dat remain.
            Assert.Equal(2, Directory.GetFiles(Program.appPath).Length);
        }

        [Fact]
        public void CheckUpdateComparesTheExeMd5WithTheServedOne()
        {
            string dir = Shell.NewTempDir();
            Program.appPathName = Path.Combine(dir, "Game.exe");
            File.WriteAllText(Program.appPathName, "exe");
            string exeMd5 = Tool.GetFileMD5(Program.appPathName).ToLower();
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>
            {
                { "/cdn.txt", Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef|http%3A%2F%2F127.0.0.1%2Fnew.exe") },
                { "/org.txt", Encoding.ASCII.GetBytes(exeMd5.ToUpper() + "|http%3A%2F%2F127.0.0.1%2Fnew.exe") },
            };
            using (LocalServer server = new LocalServer(files))
            {
                AllConfig.UPDATEURLORG4 = server.Root + "/org.txt";
                AllConfig.UPDATEURLCDN4 = server.Root + "/cdn.txt";
                Assert.Equal(1, Tool.CheckUpdate());
                Assert.Equal("http://127.0.0.1/new.exe", Tool.UPDATE_EXE_URLS[0]);

                // The CDN fails: the origin's data is used, and it names this exe.
                AllConfig.UPDATEURLCDN4 = server.Root + "/missing.txt";
                // The CDN path returns 404, so the origin is read; its MD5 matches the exe, giving
                // 0.
                Assert.Equal(0, Tool.CheckUpdate());

                // The shell's own build name is never updated.
                AllConfig.UPDATEURLCDN4 = server.Root + "/cdn.txt";
                Program.appPathName = Path.Combine(dir, "WebGameShellNet10.exe");
                // The CDN's MD5 still differs, yet the result is 0 for this exe name.
                Assert.Equal(0, Tool.CheckUpdate());
            }
        }

        [Fact]
        public void FlashDownloadTriesMirrorsInOrderAndChecksTheMd5()
        {
            byte[] flash = Encoding.ASCII.GetBytes("flash bytes");
            Program.appPath = Shell.NewTempDir();
            using (LocalServer server = new LocalServer(new Dictionary<string, byte[]> { { "/flash.dat", flash } }))
            {
                // The first mirror returns 404, so success depends on moving on to the second.
                FlashCheckTool.UPDATE_FLASH_URLS = new[] { server.Root + "/gone.dat", server.Root + "/flash.dat" };
                FlashCheckTool.UPDATE_FLASH_MD5 = Tool.GetMemMD5(flash).ToLower();
                // The folder is new and has no flash.dat, so a download is needed.
                Assert.True(FlashCheckTool.NeedDownloadFlash());

                using (FormFlashDownload dialog = new FormFlashDownload())
                {
                    Assert.Equal(DialogResult.Yes, dialog.ShowDialog());
                }
                Assert.Equal(flash, File.ReadAllBytes(Path.Combine(Program.appPath, "flash.dat")));
                Assert.False(FlashCheckTool.NeedDownloadFlash());

                // With an expected MD5 that the served bytes don't match, the dialog must fail and
                // give a reason.
                FlashCheckTool.UPDATE_FLASH_MD5 = "00000000000000000000000000000000";
                using (FormFlashDownload dialog = new FormFlashDownload())
                {
                    Assert.NotEqual(DialogResult.Yes, dialog.ShowDialog());
                    Assert.NotNull(dialog.ErrString);
                }
            }
        }
    }
}
