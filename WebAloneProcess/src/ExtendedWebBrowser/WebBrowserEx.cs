/*
 * Extends the WinForms WebBrowser with a NewWindow3 event that carries the URL of a page asking
 * for a new window and lets handlers cancel it. When the sink is created, a private COM event
 * client is attached to the ActiveX control through a connection point. That client turns each
 * native NewWindow3 call into event args, raises the managed event through OnNewWindow3 and copies
 * the handler's Cancel back into the native ref parameter. DetachSink disconnects that client
 * before the base class detaches its own sink.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;


namespace ExtendedWebBrowser
{
    public class WebBrowserEx : WebBrowser
    {
        [Browsable(true)]
        public event
            EventHandler<WebBrowserNewWindowEventArgs>
            NewWindow3;

        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        public WebBrowserEx() : base()
        { }
        /// <summary>
        /// The live connection-point registration: it is null before CreateSink and again after
        /// DetachSink.
        /// </summary>
        AxHost.ConnectionPointCookie cookie;
        WebBrowserEx.DWebBrowserEvent2Helper helper;
        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void CreateSink()
        {
            base.CreateSink();

            // Create an instance of the client for WebBrowser events and
            // hook it up to receive the events.
            helper = new WebBrowserEx.DWebBrowserEvent2Helper(this);
            cookie = new AxHost.ConnectionPointCookie(
                this.ActiveXInstance,
                helper,
                typeof(DWebBrowserEvents2));

        }

        [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void DetachSink()
        {
            // Disconnect the client that is receiving active X events from
            // WebBrowser.
            if (null != cookie)
            {
                cookie.Disconnect();
                cookie = null;
            }

            base.DetachSink();
        }

        protected virtual void OnNewWindow3(
            WebBrowserNewWindowEventArgs e)
        {
            // With no subscribers nothing is raised, and Cancel keeps the value it came in with.
            if (null != NewWindow3)
            {
                NewWindow3(this, e);
            }
        }

        private class DWebBrowserEvent2Helper
            : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private WebBrowserEx parent;

            public DWebBrowserEvent2Helper(WebBrowserEx parent)
            {
                this.parent = parent;
            }

            #region DWebBrowserEvents2 Members

            /// <summary>
            /// ppDisp, dwFlags and bstrUrlContext are not used; the native Cancel value seeds
            /// e.Cancel, and whatever the handlers leave there is written back, so setting it to
            /// true stops the new window.
            /// </summary>
            void DWebBrowserEvents2.NewWindow3(
                ref object ppDisp,
                ref bool Cancel,
                uint dwFlags,
                String bstrUrlContext,
                String bstrUrl)
            {
                WebBrowserNewWindowEventArgs e =
                    new WebBrowserNewWindowEventArgs(
                    bstrUrl, Cancel);
                this.parent.OnNewWindow3(e);
                Cancel = e.Cancel;
            }
            #endregion
        }
    }

    /// <summary>
    /// Carries the requested URL to NewWindow3 handlers; Cancel is read back after they run.
    /// </summary>
    public class WebBrowserNewWindowEventArgs
        : EventArgs
    {
        public WebBrowserNewWindowEventArgs(
            String url,
            Boolean cancel)
        {
            this.Url = url;
            this.Cancel = cancel;
        }

        public string Url
        { get; set; }
        public bool Cancel
        { get; set; }
    }
}
