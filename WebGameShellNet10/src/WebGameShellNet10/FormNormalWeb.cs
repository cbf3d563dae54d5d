using CrossProcess;
using ExtendedWebBrowser;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace WebGameShellNet10
{
    /// <summary>
    /// 普通web游戏界面窗口
    /// </summary>
    public class FormNormalWeb : Form, InterfaceAutoStartForm
    {
        /// <summary>
        /// The browser currently shown. createWebBrowser replaces it, and the refresh, htmlelement
        /// and quit paths read it.
        /// </summary>
        private WebBrowserEx webBrowser;
        /// <summary>
        /// Set to true by the shell=1 command, the restart menu item and the quit item. Nothing
        /// shown sets it back to false.
        /// </summary>
        private bool isRealClose = false;
        private System.ComponentModel.IContainer components;
        private NotifyIcon notifyIcon1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem 刷新ToolStripMenuItem;
        private ToolStripMenuItem 重置刷新ToolStripMenuItem;
        private ToolStripMenuItem 显示隐藏ToolStripMenuItem;
        private ToolStripMenuItem 清理缓存ToolStripMenuItem1;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem 退出ToolStripMenuItem1;
        private ToolStripSeparator toolStripSeparator2;
        private FormHideCloseNotice formCloseCheck = new FormHideCloseNotice();
        /// <summary>
        /// Initialized and started in Load and cleared in Dispose.
        /// </summary>
        private CrossProcessNotice crossNotice = new CrossProcessNotice();

        public FormNormalWeb()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 开始显示
        /// </summary>
        public void DoShow(WebBrowserEx baseWeb, Uri url)
        {
            // A supplied browser is adopted as it is, and url is not navigated. Without one, a new
            // browser is created and navigated to url.
            if (baseWeb != null)
            {
                webBrowser = baseWeb;
                baseWeb.Dock = DockStyle.Fill;
                baseWeb.Location = new Point(0, 0);
                baseWeb.NewWindow3 += new EventHandler<WebBrowserNewWindowEventArgs>(webBrowser_NewWindow3);
                // An adopted browser gets the same popup handler as a created one, so command URLs
                // work either way.
                baseWeb.ScriptErrorsSuppressed = true;//屏蔽错误窗口
                Controls.Add(baseWeb);
            }
            else
            {
                createWebBrowser(baseWeb, url);
            }
            // The title is only the game name at this point. Load runs on the first Show and calls
            // UpdateTitle, which adds the server and player when SERVER_ID is set.
            Text = AllConfig.GAMEFULLNAME;
            notifyIcon1.Text = AllConfig.GAMEFULLNAME;
            notifyIcon1.Visible = true;
            Show();
        }

        private void webBrowser_NewWindow3(object sender, WebBrowserNewWindowEventArgs e)
        {
            try
            {
                // A null or empty URL leaves e.Cancel unchanged.
                if (!string.IsNullOrEmpty(e.Url))
                {
                    e.Cancel = true;
                    Uri target;
                    // The host must be the literal IPv4 address. "localhost" has a Dns host type
                    // and goes to the outside browser. The "client_command" test matches the text
                    // anywhere in the URL, the query included.
                    if (Uri.TryCreate(e.Url, UriKind.Absolute, out target)
                        && target.HostNameType == UriHostNameType.IPv4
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
                // Only the message is logged, and the popup stays cancelled if Cancel was already
                // set.
                Tool.LogError(ex.Message);
            }
        }

        private void FormNormalWeb_Load(object sender, EventArgs e)
        {
            // The configured size is applied before CenterToScreen, so centering uses that size.
            Size = AllConfig.STARTWINSIZE;
            UpdateTitle();
            CenterToScreen();
            // Init receives the data path, this form, the process id and the parseParam callback
            // before StartWatch begins watching.
            crossNotice.Init(Program.appDataPath, this, Process.GetCurrentProcess().Id, parseParam);
            crossNotice.StartWatch();
        }

        public void OnGetAutoStartUrl(string url)
        {
            // The string must be an absolute URI, because new Uri throws otherwise and nothing
            // here catches it.
            createWebBrowser(webBrowser, new Uri(url));
        }

        public void UpdateTitle()
        {
            // Example: GAMEFULLNAME "G", SERVER_ID "7" and PLAYERNAME "P" give the title "G-7:P"
            // and the tray text "G-P".
            if (AllConfig.SERVER_ID != "")
            {
                Text = AllConfig.GAMEFULLNAME + "-" + AllConfig.SERVER_ID + ":" + AllConfig.PLAYERNAME;
                notifyIcon1.Text = AllConfig.GAMEFULLNAME + "-" + AllConfig.PLAYERNAME;
            }
            else
            {
                Text = AllConfig.GAMEFULLNAME;
                notifyIcon1.Text = AllConfig.GAMEFULLNAME;
            }
        }

        /// <summary>
        /// 创建新的网页对象
        /// </summary>
        private void createWebBrowser(WebBrowserEx old, Uri url)
        {
            WebBrowserEx newweb = new WebBrowserEx();
            newweb.TabIndex = 0;
            newweb.Dock = DockStyle.Fill;
            newweb.Location = new Point(0, 0);
            // Scroll bars are turned off only for browsers created here. A browser adopted in
            // DoShow keeps its own setting.
            newweb.ScrollBarsEnabled = false;
            newweb.ScriptErrorsSuppressed = true;
            newweb.NewWindow3 += new EventHandler<WebBrowserNewWindowEventArgs>(webBrowser_NewWindow3);
            Controls.Add(newweb);
            newweb.Navigate(url);
            // The new browser is attached and navigating before the old one is disposed. The field
            // is switched first, so it never points at a disposed control.
            webBrowser = newweb;
            if (old != null)
            {
                old.Dispose();
            }

            Tool.ReleaseWeb();
        }

        public void WindowMax()
        {
            // Releases mouse capture before changing the window state. Only a normal window is
            // maximized; a minimized one stays as it is.
            Capture = false;
            if (WindowState == FormWindowState.Normal)
            {
                WindowState = FormWindowState.Maximized;
            }
        }

        private void parseParam(String url)
        {
            try
            {
                url = url.Trim();

                // Commands are read from the text between the first and second '?', as key=value
                // pairs joined by '&', e.g. "?screen=full&server=7". Values are used as given,
                // with no decoding, and anything after a second '=' in a pair is dropped. A
                // missing '?' or a pair without '=' throws; the catch below then skips the
                // remaining pairs, while earlier ones stay applied.
                string[] urlParts = url.Split('?');
                string[] paramSections = urlParts[1].Split('&');
                // Pairs run in order and each takes effect at once. For example,
                // "server=7&playername=P" sets SERVER_ID and calls UpdateTitle, then sets
                // PLAYERNAME and calls UpdateTitle again. A repeated key is applied each time, so
                // the last value wins, and unknown keys are ignored.
                foreach (string param in paramSections)
                {
                    string[] kv = param.Split('=');
                    string key = kv[0];
                    string val = kv[1];
                    // Keys and values are compared exactly and case-sensitively.
                    if (key == "screen")
                    {
                        if (val == "full")
                        {
                            WindowMax();
                        }
                    }
                    else if (key == "shell")
                    {
                        if (val == "1")
                        {
                            // Set first, so the FormClosing handler lets Application.Restart close
                            // this form.
                            isRealClose = true;
                            Application.Restart();//重新启动程序
                        }
                    }
                    else if (key == "restart")
                    {
                        if (val == "1")
                        {
                            // This only calls Tool.StartResHelper. The shell itself is not
                            // restarted here.
                            Tool.StartResHelper();
                        }
                    }
                    else if (key == "bubble")
                    {
                        // The value is title|text|timeout|icon|condition. For example,
                        // "Hi|Msg|3000|1|0" shows an Info balloon for 3000 ms whatever the window
                        // state. A missing or non-numeric field throws and ends parsing.
                        string[] ss = val.Split('|');
                        String msgtitle = ss[0];
                        String msgstr = ss[1];
                        int msgtimeout = int.Parse(ss[2]);
                        int msgicon = int.Parse(ss[3]);
                        int msgshowcondition = int.Parse(ss[4]);

                        bool showCheckCondition = false;
                        // Codes 0 to 8 test the minimized and visible state. Any other code leaves
                        // this false, so no balloon is shown.
                        if (msgshowcondition == 0)
                        {
                            showCheckCondition = true;
                        }
                        else if (msgshowcondition == 1)
                        {
                            showCheckCondition = (WindowState == FormWindowState.Minimized);
                        }
                        else if (msgshowcondition == 2)
                        {
                            showCheckCondition = !Visible;
                        }
                        else if (msgshowcondition == 3)
                        {
                            showCheckCondition = (WindowState == FormWindowState.Minimized || !Visible);
                        }
                        else if (msgshowcondition == 4)
                        {
                            showCheckCondition = (WindowState == FormWindowState.Minimized && !Visible);
                        }
                        else if (msgshowcondition == 5)
                        {
                            showCheckCondition = Visible;
                        }
                        else if (msgshowcondition == 6)
                        {
                            showCheckCondition = (WindowState != FormWindowState.Minimized);
                        }
                        else if (msgshowcondition == 7)
                        {
                            showCheckCondition = (WindowState != FormWindowState.Minimized || Visible);
                        }
                        else if (msgshowcondition == 8)
                        {
                            showCheckCondition = (WindowState != FormWindowState.Minimized && Visible);
                        }
                        if (showCheckCondition)
                        {
                            // Icon codes 1, 2 and 3 map to Info, Warning and Error; any other code
                            // shows no icon.
                            ToolTipIcon icon = ToolTipIcon.None;
                            if (msgicon == 1)
                            {
                                icon = ToolTipIcon.Info;
                            }
                            else if (msgicon == 2)
                            {
                                icon = ToolTipIcon.Warning;
                            }
                            else if (msgicon == 3)
                            {
                                icon = ToolTipIcon.Error;
                            }
                            // A zero or negative timeout becomes 1000 ms.
                            if (msgtimeout <= 0)
                            {
                                msgtimeout = 1000;
                            }
                            notifyIcon1.ShowBalloonTip(msgtimeout, msgtitle, msgstr, icon);
                        }
                    }
                    else if (key == "refresh")
                    {
                        if (val == "1")
                        {
                            // The same bracketing with Tool.ReleaseWeb is used by the refresh menu
                            // item.
                            Tool.ReleaseWeb();
                            webBrowser.Refresh(WebBrowserRefreshOption.Normal);
                            Tool.ReleaseWeb();
                        }
                        else if (val == "2")
                        {
                            // "2" replaces the browser with a fresh one at the current address,
                            // while "1" refreshes the existing one in place.
                            createWebBrowser(webBrowser, webBrowser.Url);
                        }
                    }
                    else if (key == "server")
                    {
                        AllConfig.SERVER_ID = val;
                        UpdateTitle();
                    }
                    else if (key == "playername")
                    {
                        AllConfig.PLAYERNAME = val;
                        UpdateTitle();
                    }
                    else if (key == "account")
                    {
                        // UpdateTitle does not use ACCOUNT, so the title stays the same.
                        AllConfig.ACCOUNT = val;
                        UpdateTitle();
                    }
                    else if (key == "htmlelement")
                    {
                        // The command is skipped when no browser is set.
                        if (webBrowser != null)
                        {
                            HtmlElement he = Tool.GetElementsByClassName(webBrowser.Document, val);
                            if (he != null)
                            {
                                // Only the element returned by the class-name lookup is emptied.
                                he.InnerText = "";
                                he.InnerHtml = "";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tool.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Toggles visibility for the tray double-click, the show/hide menu item and the close
        /// button when Tool.CloseWinButHide is true. Capture is released first.
        /// </summary>
        private void WindowShowOrHide()
        {
            Capture = false;
            if (Visible)
            {
                Visible = false;
            }
            else
            {
                Visible = true;
                if (WindowState != FormWindowState.Minimized)
                {
                    // Brings the window to the front only when it is not minimized.
                    Win32.SwitchToThisWindow(Handle, true);
                }
            }
        }

        /// <summary>
        /// The confirmed path does the same as the refresh=1 command.
        /// </summary>
        private void 刷新ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("确认是否刷新游戏？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Tool.ReleaseWeb();
                webBrowser.Refresh(WebBrowserRefreshOption.Normal);
                Tool.ReleaseWeb();
            }
        }

        private void 重置刷新ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("确认是否重启游戏？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Set before restarting, because the FormClosing handler cancels every close while
                // this flag is false.
                isRealClose = true;
                Application.Restart();
            }
        }

        private void 显示隐藏ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WindowShowOrHide();
        }

        /// <summary>
        /// Tool.ClearCache runs only after the user confirms.
        /// </summary>
        private void 清理缓存ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("确认开始清理缓存吗？", AllConfig.GAMEFULLNAME, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Tool.ClearCache();
            }
        }

        /// <summary>
        /// When Tool.ShowCheckQuit returns false, nothing happens and the window stays as it is.
        /// </summary>
        private void 退出ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (Tool.ShowCheckQuit())
            {
                // With CLOSEBACK "1", only this window is closed, after its browser is disposed.
                // Otherwise the whole application exits.
                if (AllConfig.CLOSEBACK == "1")
                {
                    isRealClose = true;
                    if (webBrowser != null)
                    {
                        webBrowser.Dispose();
                    }
                    Tool.ReleaseWeb();
                    Close();
                    // Close goes through because isRealClose was just set. Dispose then runs the
                    // override below, which disposes the tray icon and clears crossNotice.
                    Dispose();
                }
                else
                {
                    isRealClose = true;
                    Application.Exit();
                }
            }
        }

        private void FormNormalWeb_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unless isRealClose is set, the close is cancelled. The window is then either hidden
            // or the tray menu pops up at the cursor.
            if (!isRealClose)
            {
                e.Cancel = true;//不进行关闭事件
                // Tool.CloseWinButHide chooses between hiding the window and showing the tray
                // menu.
                if (Tool.CloseWinButHide)
                {
                    WindowShowOrHide();
                }
                else
                {
                    // The menu is placed at the cursor's screen coordinates.
                    contextMenuStrip1.Show(Control.MousePosition.X, Control.MousePosition.Y);
                }
            }
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a left double-click on the tray icon toggles the window.
            if (e.Button == MouseButtons.Left)
            {
                WindowShowOrHide();
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // components is always created in InitializeComponent, so on a normal dispose this
            // branch runs and crossNotice is cleared.
            if (disposing && (components != null))
            {
                components.Dispose();
                // Mono's NotifyIcon(IContainer) does not add itself to components.
                notifyIcon1.Dispose();
                crossNotice.Clear();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormNormalWeb));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.显示隐藏ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.刷新ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.清理缓存ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.重置刷新ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.退出ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.显示隐藏ToolStripMenuItem,
            this.toolStripSeparator2,
            this.刷新ToolStripMenuItem,
            this.清理缓存ToolStripMenuItem1,
            this.toolStripSeparator1,
            this.重置刷新ToolStripMenuItem,
            this.退出ToolStripMenuItem1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(130, 126);
            // 
            // 显示隐藏ToolStripMenuItem
            // 
            this.显示隐藏ToolStripMenuItem.Name = "显示隐藏ToolStripMenuItem";
            this.显示隐藏ToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.显示隐藏ToolStripMenuItem.Text = "显示/隐藏";
            this.显示隐藏ToolStripMenuItem.Click += new System.EventHandler(this.显示隐藏ToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(126, 6);
            // 
            // 刷新ToolStripMenuItem
            // 
            this.刷新ToolStripMenuItem.Name = "刷新ToolStripMenuItem";
            this.刷新ToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.刷新ToolStripMenuItem.Text = "刷新";
            this.刷新ToolStripMenuItem.Click += new System.EventHandler(this.刷新ToolStripMenuItem_Click);
            // 
            // 清理缓存ToolStripMenuItem1
            // 
            this.清理缓存ToolStripMenuItem1.Name = "清理缓存ToolStripMenuItem1";
            this.清理缓存ToolStripMenuItem1.Size = new System.Drawing.Size(129, 22);
            this.清理缓存ToolStripMenuItem1.Text = "清理缓存";
            this.清理缓存ToolStripMenuItem1.Click += new System.EventHandler(this.清理缓存ToolStripMenuItem1_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(126, 6);
            // 
            // 重置刷新ToolStripMenuItem
            // 
            this.重置刷新ToolStripMenuItem.Name = "重置刷新ToolStripMenuItem";
            this.重置刷新ToolStripMenuItem.Size = new System.Drawing.Size(129, 22);
            this.重置刷新ToolStripMenuItem.Text = "重启";
            this.重置刷新ToolStripMenuItem.Click += new System.EventHandler(this.重置刷新ToolStripMenuItem_Click);
            // 
            // 退出ToolStripMenuItem1
            // 
            this.退出ToolStripMenuItem1.Name = "退出ToolStripMenuItem1";
            this.退出ToolStripMenuItem1.Size = new System.Drawing.Size(129, 22);
            this.退出ToolStripMenuItem1.Text = "退出";
            this.退出ToolStripMenuItem1.Click += new System.EventHandler(this.退出ToolStripMenuItem1_Click);
            // 
            // FormNormalWeb
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormNormalWeb";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FormNormalWeb";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormNormalWeb_FormClosing);
            this.Load += new System.EventHandler(this.FormNormalWeb_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
