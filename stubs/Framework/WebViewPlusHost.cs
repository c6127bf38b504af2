// Stand-in for the native web view that BridaFen.WebViewPlus shows (the engine plug-in that puts
// a browser over the game). Nothing is drawn and no page is fetched: it keeps each view's page,
// settings and shown state, and the cookies by URL, and reports to the view's listener each
// address the view goes to (a load, or a link the page follows, through Navigate) and the back
// key (PressBack).
using System;
using System.Collections.Generic;

namespace WebViewPlusNative
{
    public static class WebViewPlusHost
    {
        private class View
        {
            public string Name;
            public string Url;
            public bool Shown;
            public Action<string> OnNavigate;
            public Action OnBackPressed;
            public readonly Dictionary<string, string> Options = new Dictionary<string, string>();
        }

        private static readonly Dictionary<int, View> views = new Dictionary<int, View>();
        private static readonly Dictionary<string, Dictionary<string, string>> cookies = new Dictionary<string, Dictionary<string, string>>();
        private static int nextId = 1;

        /// <summary> Makes a hidden view; onNavigate hears each address it goes to, onBackPressed the back key. </summary>
        public static int Create(string name, Action<string> onNavigate, Action onBackPressed)
        {
            int id = nextId++;
            views[id] = new View { Name = name, OnNavigate = onNavigate, OnBackPressed = onBackPressed };
            return id;
        }

        public static void SetOption(int id, string key, string value)
        {
            View view;
            if (views.TryGetValue(id, out view))
            {
                view.Options[key] = value;
            }
        }

        /// <summary> Shows the view and goes to url. </summary>
        public static void Load(int id, string url)
        {
            View view;
            if (!views.TryGetValue(id, out view))
            {
                return;
            }
            view.Shown = true;
            Navigate(id, url);
        }

        /// <summary> Shows or hides the view; a hidden view follows no address. </summary>
        public static void SetShown(int id, bool shown)
        {
            View view;
            if (views.TryGetValue(id, out view))
            {
                view.Shown = shown;
            }
        }

        /// <summary> The page goes to url (a load, or a link it follows). </summary>
        public static void Navigate(int id, string url)
        {
            View view;
            if (!views.TryGetValue(id, out view) || !view.Shown)
            {
                return;
            }
            view.Url = url;
            if (view.OnNavigate != null)
            {
                view.OnNavigate(url);
            }
        }

        /// <summary> The device's back key, while the view is shown. </summary>
        public static void PressBack(int id)
        {
            View view;
            if (views.TryGetValue(id, out view) && view.Shown && view.OnBackPressed != null)
            {
                view.OnBackPressed();
            }
        }

        public static void Destroy(int id)
        {
            views.Remove(id);
        }

        public static void SetCookie(string url, string name, string value)
        {
            Dictionary<string, string> forUrl;
            if (!cookies.TryGetValue(url, out forUrl))
            {
                forUrl = new Dictionary<string, string>();
                cookies[url] = forUrl;
            }
            forUrl[name] = value;
        }

    }
}
