namespace WebAloneProcess
{
    partial class FormWebAlone
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerCheckHost = new System.Windows.Forms.Timer(this.components);
            this.mainWebBrowser = new ExtendedWebBrowser.WebBrowserEx();
            this.SuspendLayout();
            // 
            // timerCheckHost
            // 
            this.timerCheckHost.Enabled = true;
            this.timerCheckHost.Interval = 5000;
            this.timerCheckHost.Tick += new System.EventHandler(this.timerCheckHost_Tick);
            // 
            // mainWebBrowser
            // 
            this.mainWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainWebBrowser.Location = new System.Drawing.Point(0, 0);
            this.mainWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.mainWebBrowser.Name = "mainWebBrowser";
            this.mainWebBrowser.ScriptErrorsSuppressed = true;
            this.mainWebBrowser.ScrollBarsEnabled = false;
            this.mainWebBrowser.Size = new System.Drawing.Size(284, 262);
            this.mainWebBrowser.TabIndex = 0;
            this.mainWebBrowser.WebBrowserShortcutsEnabled = false;
            // 
            // FormWebAlone
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Controls.Add(this.mainWebBrowser);
            this.Name = "FormWebAlone";
            this.Text = "FormWebAlone";
            this.Shown += new System.EventHandler(this.FormWebAlone_Shown);
            this.ResumeLayout(false);

        }

        private ExtendedWebBrowser.WebBrowserEx mainWebBrowser;
        private System.Windows.Forms.Timer timerCheckHost;
    }
}
