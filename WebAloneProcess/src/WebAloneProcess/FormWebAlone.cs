/*
 * Shows one browser page for a host process. When the form is shown, it navigates to the start URL
 * and, if a host id was given, prepares a notice channel to that host. Every request to open a new
 * window is cancelled: a local "client_command" URL is parsed into commands, and any other URL
 * goes to the system browser. A timer puts the window handle in the title and exits the
 * application once the host process is gone.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Diagnostics;
using ExtendedWebBrowser;
using CrossProcess;

namespace WebAloneProcess
{
    public partial class FormWebAlone : Form
    {

        public CrossProcessNotice hostNoticer;
        public FormWebAlone()
        {
            InitializeComponent();
            this.mainWebBrowser.NewWindow3 += new EventHandler<WebBrowserNewWindowEventArgs>(mainWebBrowser_NewWindow3);
        }

        private void FormWebAlone_Shown(object sender, EventArgs e)
        { 
            // The title shows this process's main window handle as a decimal number.
            this.Text = Process.GetCurrentProcess().MainWindowHandle.ToString();
            if (Program.initUrl != null)
            {
                this.mainWebBrowser.Navigate(Program.initUrl);
            }

            if (Program.hostProcessId != 0)
            {
                hostNoticer = new CrossProcessNotice();
                // Only Init is called, with no callback: the form uses the channel to send notices
                // through NoticeAction, not to receive them.
                hostNoticer.Init(Program.appDataPath, this, Program.hostProcessId, null);                               
            }
        }

        private void mainWebBrowser_NewWindow3(object sender, WebBrowserNewWindowEventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(e.Url))
                {
                    // Cancel is set before any check, so no new browser window opens for any
                    // non-empty URL; an empty URL leaves Cancel as it came.
                    e.Cancel = true;
                    Uri target;
                    if (Uri.TryCreate(e.Url, UriKind.Absolute, out target)
                        && target.Host == "127.0.0.1"
                        && e.Url.IndexOf("client_command") >= 0)
                    {
                        parseParam(e.Url);
                    }
                    else
                    {
                        Tool.OpenUrlOutside(e.Url);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Expects "...?key=value&amp;key=value". A URL without '?' fails at urlParts[1], and a
        /// pair without '=' fails at kv[1]; the catch then ends parsing, keeping what earlier pairs
        /// did. A value containing '=' is cut at that sign.
        /// </summary>
        private void parseParam(string url)
        {
            try
            {
                url = url.Trim();
                string[] urlParts = url.Split('?');
                string[] paramSections = urlParts[1].Split('&');
                // The whole URL goes to the host once, however many of its keys the host handles.
                bool noticed = false;
                foreach (string paramSection in paramSections)
                {
                    string[] kv = paramSection.Split('=');
                    string key = kv[0];
                    string value = kv[1];
                    if (key == "htmlelement")
                    {
                        if (this.mainWebBrowser != null)
                        {
                            // The lookup never returns null; with no match it returns a new
                            // detached element, so the clearing below then touches nothing on the
                            // page.
                            HtmlElement ele = Tool.GetElementsByClassName(this.mainWebBrowser.Document, value);
                            if (ele != null)
                            {
                                ele.InnerText = "";
                                ele.InnerHtml = "";
                            }
                        }
                    }
                    else if (!noticed)
                    {
                        hostNoticer.NoticeAction(url);
                        noticed = true;
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        }


        /// <summary>
        /// Runs every 5 seconds and scans all processes for the host id; an id of 0 means there is
        /// no host and no check.
        /// </summary>
        private void timerCheckHost_Tick(object sender, EventArgs e)
        {
            this.Text = Process.GetCurrentProcess().MainWindowHandle.ToString();
            if (Program.hostProcessId != 0)
            {
                Process[] processes = Process.GetProcesses();
                foreach (Process p in processes)
                {
                    if (p.Id == Program.hostProcessId)
                    {
                        return;
                    }
                }
                //not find
                Application.Exit();
            }
        }
    }
}
