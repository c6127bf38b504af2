using System;
using WebViewPlusNative;

namespace BridaFen.WebViewPlus.Ui
{
    /// <summary>
    /// A web page shown in a dialog over the game. Addresses in a scheme added to its JSBridge go
    /// to the game instead of being loaded; the others start a page (OnPageStarted). The back key
    /// goes to OnBackPressed, or closes the dialog when nobody listens. Dismiss closes it, once.
    /// </summary>
    public class WebViewDialog
    {
        public delegate void DismissDelegate(WebViewDialog dialog);

        public delegate void BackPressedDelegate(WebViewDialog dialog);

        public delegate void PageStartedDelegate(WebView webView, Uri uri);

        public delegate void ReceivedErrorDelegate(WebView webView, int errorCode, string description, Uri failingUrl);

        public event DismissDelegate OnDismiss;

        public event BackPressedDelegate OnBackPressed;

        public event PageStartedDelegate OnPageStarted;

        public event ReceivedErrorDelegate OnReceivedError;

        private readonly WebView webView;

        private readonly JSBridge bridge = new JSBridge();

        private bool isDismissed;

        public WebViewDialog(string name)
        {
            this.Name = name;
            this.webView = new WebView(WebViewPlusHost.Create(name, this.HandleNavigation, this.HandleBackPressed));
        }

        public string Name { get; private set; }

        public JSBridge GetJSBridge()
        {
            return this.bridge;
        }

        /// <summary> The dialog's size and margin; -1 fills the screen. </summary>
        public void SetSize(int width, int height, int margin)
        {
            this.SetOption("size", width + "," + height + "," + margin);
        }

        /// <summary> True: SetSize counts in density-independent pixels. </summary>
        public void SetSizeUnitDip(bool isDip)
        {
            this.SetOption("sizeUnitDip", isDip.ToString());
        }

        public void SetEnableMixedContentAllowMode(bool enable)
        {
            this.SetOption("mixedContentAllowMode", enable.ToString());
        }

        public void SetEnableKeyboard(bool enable)
        {
            this.SetOption("keyboard", enable.ToString());
        }

        public void SetBasicAuthInfo(string url, string user, string password, string realm)
        {
            this.SetOption("basicAuth", url + "\n" + user + "\n" + password + "\n" + realm);
        }

        /// <summary>
        /// Shows the dialog on url. clearCache and clearHistory start the page afresh.
        /// </summary>
        public void LoadUrl(string url, bool clearCache, bool clearHistory)
        {
            if (this.isDismissed)
            {
                return;
            }
            this.SetOption("clearCache", clearCache.ToString());
            this.SetOption("clearHistory", clearHistory.ToString());
            WebViewPlusHost.Load(this.webView.Id, url);
        }

        public void Dismiss()
        {
            if (this.isDismissed)
            {
                return;
            }
            this.isDismissed = true;
            WebViewPlusHost.Destroy(this.webView.Id);
            if (this.OnDismiss != null)
            {
                this.OnDismiss(this);
            }
        }

        private void HandleBackPressed()
        {
            if (this.OnBackPressed != null)
            {
                this.OnBackPressed(this);
            }
            else
            {
                this.Dismiss();
            }
        }

        protected void SetOption(string key, string value)
        {
            WebViewPlusHost.SetOption(this.webView.Id, key, value);
        }

        private void HandleNavigation(string url)
        {
            if (this.bridge.Invoke(url))
            {
                return;
            }
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                if (this.OnReceivedError != null)
                {
                    this.OnReceivedError(this.webView, -1, "Bad address: " + url, null);
                }
                return;
            }
            if (this.OnPageStarted != null)
            {
                this.OnPageStarted(this.webView, uri);
            }
        }
    }
}
