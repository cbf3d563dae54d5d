/*
 * Helpers shared by the shell tests. PageBrowser calls the protected OnNewWindow3 directly and
 * writes Mono's private url field, so no page engine is needed. Shell.NewForm resets the shared
 * AllConfig values and the data folder before each window, and PumpUntil runs UI messages while a
 * test waits for work queued from other threads. LocalServer serves fixed bytes per path on a free
 * loopback port for the update and download tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ExtendedWebBrowser;

namespace WebGameShellNet10.Tests
{
    /// <summary>Plays the browser engine's part: raises the page's NewWindow3.</summary>
    class PageBrowser : WebBrowserEx
    {
        /// <summary>
        /// The args are returned so that callers can read the Cancel flag set by the form's
        /// handlers.
        /// </summary>
        public WebBrowserNewWindowEventArgs Open(string url)
        {
            WebBrowserNewWindowEventArgs e = new WebBrowserNewWindowEventArgs(url, false);
            OnNewWindow3(e);
            return e;
        }

        /// <summary>A page has loaded: Mono's WebBrowser takes its Url from the engine's load.</summary>
        public void Loaded(string url)
        {
            // Writing Mono's private field directly makes Url read back this string without a real
            // load.
            typeof(WebBrowser).GetField("url", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, url);
        }
    }

    static class Shell
    {
        public static string NewTempDir()
        {
            // Format "N" gives 32 hex digits with no dashes, so each call gets a new, empty
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), "wgs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The shell window as Main shows it, with its own data folder.</summary>
        public static FormNormalWeb NewForm(PageBrowser browser)
        {
            AllConfig.Init();
            // This clears the server and player left by earlier tests, so a new title starts as
            // FULLNAME-:.
            AllConfig.SERVER_ID = AllConfig.PLAYERNAME = "";
            Program.appDataPath = NewTempDir();
            FormNormalWeb form = new FormNormalWeb();
            form.DoShow(browser, new Uri(AllConfig.STARTURL));
            return form;
        }

        /// <summary>Runs the UI thread's messages until done() or 10 s.</summary>
        public static bool PumpUntil(Func<bool> done, int ms = 10000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // DoEvents runs work queued to this UI thread, such as calls marshalled from listener
            // threads. done() is checked once more at the end, so the result reflects the final
            // state even after a timeout.
            while (!done() && sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }
    }

    /// <summary>Serves the given paths on 127.0.0.1; any other path is a 404.</summary>
    sealed class LocalServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, byte[]> files;
        public readonly string Root;

        public LocalServer(Dictionary<string, byte[]> files)
        {
            this.files = files;
            // Binding to port 0 lets the OS pick a free port. The probe is stopped so that
            // HttpListener can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Root = "http://127.0.0.1:" + port;
            // HttpListener prefixes must end with "/".
            listener.Prefixes.Add(Root + "/");
            listener.Start();
            // Only one accept is pending at a time; OnRequest queues the next one.
            listener.BeginGetContext(OnRequest, null);
        }

        void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = listener.EndGetContext(ar);
                // The next accept is queued before this request is served. After Dispose,
                // EndGetContext throws, the handler returns and the chain ends.
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }
            byte[] body;
            // Only the path is the key, for example "/flash.dat"; any query string is ignored.
            if (files.TryGetValue(ctx.Request.Url.AbsolutePath, out body))
            {
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
            }
            else
            {
                ctx.Response.StatusCode = 404;
            }
            // Closing sends the response; a 404 goes out with an empty body.
            ctx.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
