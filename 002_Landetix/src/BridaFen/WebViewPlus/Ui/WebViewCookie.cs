using System.Collections.Generic;
using WebViewPlusNative;

namespace BridaFen.WebViewPlus.Ui
{
    /// <summary>
    /// The web views' cookies.
    /// </summary>
    public static class WebViewCookie
    {
        /// <summary> Sets each cookie (its value may carry attributes, "v; secure") for url, on domain. </summary>
        public static void SetCookies(string url, string domain, Dictionary<string, string> cookies)
        {
            foreach (KeyValuePair<string, string> cookie in cookies)
            {
                WebViewPlusHost.SetCookie(url, cookie.Key, cookie.Value + "; domain=" + domain);
            }
        }
    }
}
