namespace BridaFen.WebViewPlus.Ui
{
    /// <summary>
    /// The native web view under a dialog, as its page events name it.
    /// </summary>
    public class WebView
    {
        internal WebView(int id)
        {
            this.Id = id;
        }

        /// <summary> The native view's number. </summary>
        public int Id { get; private set; }
    }
}
