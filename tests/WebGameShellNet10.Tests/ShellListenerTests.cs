using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using CrossProcess;
using Xunit;

namespace WebGameShellNet10.Tests
{
    public class ShellListenerTests
    {
        static void Send(byte[] data)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", (int)NetPortUseEnum.AUTOSTART_WSH_XIYOU))
            {
                client.GetStream().Write(data, 0, data.Length);
            }
        }

        static byte[] Framed(string msg)
        {
            byte[] body = Encoding.UTF8.GetBytes(msg);
            byte[] data = new byte[4 + body.Length];
            BitConverter.GetBytes(body.Length).CopyTo(data, 0);
            body.CopyTo(data, 4);
            return data;
        }

        [Fact]
        public void AutoStartSocketAnswersPolicyAndStartsItsOwnGame()
        {
            PageBrowser browser = new PageBrowser();
            AutoStartGameTool autoStart = new AutoStartGameTool();
            using (FormNormalWeb form = Shell.NewForm(browser))
            {
                try
                {
                    autoStart.StartWait(form, AllConfig.GAMENAMESIMPLE, AllConfig.AGENT, (int)NetPortUseEnum.AUTOSTART_WSH_XIYOU);
                    using (TcpClient client = new TcpClient("127.0.0.1", (int)NetPortUseEnum.AUTOSTART_WSH_XIYOU))
                    {
                        byte[] request = Encoding.ASCII.GetBytes("<policy-file-request/>\0");
                        client.GetStream().Write(request, 0, request.Length);
                        byte[] answer = new byte[1024];
                        int n = client.GetStream().Read(answer, 0, answer.Length);
                        Assert.Contains("<allow-access-from domain=\"*\" to-ports=\"*\"/>", Encoding.UTF8.GetString(answer, 0, n));
                    }

                    Send(Framed("othergame|" + AllConfig.AGENT + "|start|http://127.0.0.1:8000/other"));
                    Assert.False(Shell.PumpUntil(() => browser.IsDisposed, 1000));

                    Send(Framed(AllConfig.GAMENAMESIMPLE + "|" + AllConfig.AGENT + "|start|http://127.0.0.1:8000/next"));
                    Assert.True(Shell.PumpUntil(() => browser.IsDisposed));
                }
                finally
                {
                    autoStart.Clear();
                }
            }
        }

        [Fact]
        public void NoticeFromTheHelperIsHandledAsAPageCommand()
        {
            string noticeDir;
            using (FormNormalWeb form = Shell.NewForm(new PageBrowser()))
            {
                CrossProcessNotice helperSide = new CrossProcessNotice();
                helperSide.Init(Program.appDataPath, null, Process.GetCurrentProcess().Id, null);
                helperSide.NoticeAction("http://127.0.0.1/client_command?server=7");

                Assert.True(Shell.PumpUntil(() => form.Text == AllConfig.GAMEFULLNAME + "-7:"));
                noticeDir = Path.Combine(Program.appDataPath, "crossnotice", Process.GetCurrentProcess().Id.ToString());
                Assert.True(Directory.Exists(noticeDir));
            }
            // Disposing the window stops the watch and removes its notice folder.
            Assert.False(Directory.Exists(noticeDir));
        }
    }
}
