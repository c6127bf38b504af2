namespace BridaFen.WebViewPlus.Ui
{
    /// <summary>
    /// A web view dialog with a toolbar (a reload button) and a coloured frame.
    /// </summary>
    public class DashboardDialog : WebViewDialog
    {
        public DashboardDialog(string name) : base(name)
        {
        }

        public void SetVisibleReloadButton(bool visible)
        {
            this.SetOption("reloadButton", visible.ToString());
        }

        /// <summary> The frame's colour, "#AARRGGBB". </summary>
        public void SetLayoutBackgroundColor(string color)
        {
            this.SetOption("backgroundColor", color);
        }
    }
}
