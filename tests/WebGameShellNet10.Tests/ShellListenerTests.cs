/*
 * Talks to the shell's auto-start listener over loopback TCP. The first test checks the socket
 * policy answer on the game port and on port 843, including after a client resets its connection.
 * It then sends length-prefixed game|agent|start|url messages and expects the browser to be
 * replaced only for the last one, which is this game's own message. The second test writes a
 * notice the way the helper does and expects the form to apply it as a page command and to remove
 * its notice folder on dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CrossProcess;
using Xunit;

namespace WebGameShellNet10.Tests
{
    public class ShellListenerTests
    {
        /// <summary>Sends data in pieces, cut at the given offsets.</summary>
        static void Send(byte[] data, params int[] cuts)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", (int)NetPortUseEnum.AUTOSTART_WSH_XIYOU))
            {
                int at = 0;
                foreach (int cut in cuts)
                {
                    client.GetStream().Write(data, at, cut - at);
                    at = cut;
                    Thread.Sleep(100);
                }
                client.GetStream().Write(data, at, data.Length - at);
            }
        }

        /// <summary>
        /// The request ends with a NUL byte. One Read of up to 1024 bytes is taken as the whole
        /// answer, with a 5-second timeout.
        /// </summary>
        static string Policy(int port)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                client.ReceiveTimeout = 5000;
                byte[] request = Encoding.ASCII.GetBytes("<policy-file-request/>\0");
                client.GetStream().Write(request, 0, request.Length);
                byte[] answer = new byte[1024];
                int n = client.GetStream().Read(answer, 0, answer.Length);
                return Encoding.UTF8.GetString(answer, 0, n);
            }
        }

        /// <summary>
        /// A 4-byte length in BitConverter's byte order is followed by the UTF-8 body. The length
        /// counts bytes, not chars: "ab" gives 02 00 00 00 61 62 on a little-endian host.
        /// </summary>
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
                    // The listener has to be started on the same fixed port that Send connects to.
                    autoStart.StartWait(form, AllConfig.GAMENAMESIMPLE, AllConfig.AGENT, (int)NetPortUseEnum.AUTOSTART_WSH_XIYOU);
                    // Only the game's own site is let in.
                    string allowed = "<allow-access-from domain=\"" + new Uri(AllConfig.STARTURL).Host + "\" to-ports=\"*\"/>";
                    Assert.Contains(allowed, Policy((int)NetPortUseEnum.AUTOSTART_WSH_XIYOU));

                    // A client that resets its connection to the policy port leaves it answering.
                    using (TcpClient client = new TcpClient("127.0.0.1", 843))
                    {
                        // Lingering for 0 seconds makes disposing the client send a reset instead
                        // of a normal close.
                        client.LingerState = new LingerOption(true, 0);
                    }
                    Thread.Sleep(200);
                    Assert.Contains(allowed, Policy(843));

                    Send(Framed("othergame|" + AllConfig.AGENT + "|start|http://127.0.0.1:8000/other"));
                    // false after one second means the browser was kept: another game's message is
                    // ignored.
                    Assert.False(Shell.PumpUntil(() => browser.IsDisposed, 1000));
                    Send(Framed(AllConfig.GAMENAMESIMPLE + "|" + AllConfig.AGENT + "|start|file:///tmp/next.html"));
                    Assert.False(Shell.PumpUntil(() => browser.IsDisposed, 1000));

                    // A message longer than 1024 bytes, arriving in pieces that cut its length too.
                    Send(Framed(AllConfig.GAMENAMESIMPLE + "|" + AllConfig.AGENT + "|start|http://127.0.0.1:8000/next?" + new string('a', 1100)), 2, 600);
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
                // The helper side is given the same data folder and this process's id as the host,
                // so its notice lands in the folder that the form watches.
                helperSide.Init(Program.appDataPath, null, Process.GetCurrentProcess().Id, null);
                helperSide.NoticeAction("http://127.0.0.1/client_command?server=7");

                // The notice is picked up off the UI thread, so the title is polled while messages
                // are pumped.
                Assert.True(Shell.PumpUntil(() => form.Text == AllConfig.GAMEFULLNAME + "-7:"));
                noticeDir = Path.Combine(Program.appDataPath, "crossnotice", Process.GetCurrentProcess().Id.ToString());
                Assert.True(Directory.Exists(noticeDir));
            }
            // Disposing the window stops the watch and removes its notice folder.
            Assert.False(Directory.Exists(noticeDir));
        }
    }
}
