/*
 * Two dialog modes; WEBVIEW_DIALOG_MODE, being first, is the default zero value.
 */
namespace NativeDialogModes
{
    public enum eModes
    {
        WEBVIEW_DIALOG_MODE,
        FAST_APP_SWITCH_SHARE_DIALOG
    }
}
