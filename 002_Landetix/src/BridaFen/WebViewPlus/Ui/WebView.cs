using WebViewPlusNative;

namespace BridaFen.WebViewPlus.Ui
{
    /// <summary>
    /// The native web view under a dialog, as its page events name it; made by name, it is a
    /// view of its own, placed by its margins from the screen's edges.
    /// </summary>
    public class WebView
    {
        internal WebView(int id)
        {
            this.Id = id;
        }

        public WebView(string name) : this(WebViewPlusHost.Create(name, null, null))
        {
        }

        /// <summary> The native view's number. </summary>
        public int Id { get; private set; }

        public void SetMargins(int left, int top, int right, int bottom)
        {
            WebViewPlusHost.SetOption(this.Id, "margins", left + "," + top + "," + right + "," + bottom);
        }

        /// <summary> Goes to url; the view stays hidden unless startVisible. </summary>
        public void LoadUrl(string url, bool startVisible, bool showSpinner)
        {
            WebViewPlusHost.SetOption(this.Id, "spinner", showSpinner.ToString());
            WebViewPlusHost.Load(this.Id, url);
            this.SetVisible(startVisible);
        }

        public void SetVisible(bool visible)
        {
            WebViewPlusHost.SetShown(this.Id, visible);
        }
    }
}
