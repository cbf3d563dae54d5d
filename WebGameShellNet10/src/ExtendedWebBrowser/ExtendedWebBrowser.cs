/*
 * Extends the WinForms browser control with a NewWindow3 event. When the control creates its event
 * sink, a private COM helper is connected to the ActiveX instance's DWebBrowserEvents2 connection
 * point. Each NewWindow3 callback from the browser becomes a WebBrowserNewWindowEventArgs and is
 * raised to subscribers, and the subscribers' Cancel value is written back to the browser through
 * the ref parameter. DetachSink disconnects the helper before the base sink is torn down.
 */
namespace ExtendedWebBrowser
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Security.Permissions;
    using System.ComponentModel;



    public class WebBrowserEx : WebBrowser
    {
        /// <summary>
        /// Connection to the ActiveX event point. It is null until CreateSink runs and null again
        /// after DetachSink, and the null check in DetachSink relies on that.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie;
        private DWebBrowserEvent2Helper helper;

        [Browsable(true)] public event EventHandler<WebBrowserNewWindowEventArgs> NewWindow3;
        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        public WebBrowserEx()
        {
        }

        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void CreateSink()
        {
            base.CreateSink();
            this.helper = new DWebBrowserEvent2Helper(this);
            // Subscribes the helper to DWebBrowserEvents2 on the live ActiveX object; keeping the
            // helper in a field holds a reference to it while it is connected.
            this.cookie = new AxHost.ConnectionPointCookie(this.ActiveXInstance, this.helper, typeof(DWebBrowserEvents2));
        }

        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void DetachSink()
        {
            if (this.cookie != null)
            {
                this.cookie.Disconnect();
                this.cookie = null;
            }
            base.DetachSink();
        }

        protected virtual void OnNewWindow3(WebBrowserNewWindowEventArgs e)
        {
            if (this.NewWindow3 != null)
            {
                this.NewWindow3(this, e);
            }
        }

        private class DWebBrowserEvent2Helper : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private WebBrowserEx parent;

            public DWebBrowserEvent2Helper(WebBrowserEx parent)
            {
                this.parent = parent;
            }

            public void NewWindow3(ref object ppDisp, ref Boolean Cancel, uint dwFlags, String bstrUrlContext, String bstrUrl)
            {
                WebBrowserNewWindowEventArgs e = new WebBrowserNewWindowEventArgs(bstrUrl, Cancel);
                this.parent.OnNewWindow3(e);
                // Copies the handlers' decision back into the ref argument, so a handler that sets
                // e.Cancel to true tells the browser to cancel the new window.
                Cancel = e.Cancel;
            }
        }
    }

    public class WebBrowserNewWindowEventArgs : EventArgs
    {
        public string Url { get; set; }
        public bool Cancel { get; set; }
        public WebBrowserNewWindowEventArgs(string url, bool cancel) { Url = url; Cancel = cancel; }
    }
}
