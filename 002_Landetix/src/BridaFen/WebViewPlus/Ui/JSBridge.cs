using System;
using System.Collections.Generic;
using BridaFen.WebViewPlus.Bridge;

namespace BridaFen.WebViewPlus.Ui
{
    /// <summary>
    /// The way from a dialog's page to the game: an address in a scheme the game added is not
    /// loaded but handed to that scheme's handler, with its path and parameters.
    /// </summary>
    public class JSBridge
    {
        private readonly Dictionary<string, Action<string, Dictionary<string, string>>> schemes = new Dictionary<string, Action<string, Dictionary<string, string>>>();

        public void AddScheme(string scheme, Action<string, Dictionary<string, string>> handler)
        {
            this.schemes[scheme.ToLowerInvariant()] = handler;
        }

        /// <summary> Hands url to its scheme's handler; false when no handler takes it. </summary>
        public bool Invoke(string url)
        {
            Command command = Command.Parse(url);
            Action<string, Dictionary<string, string>> handler;
            if (command == null || !this.schemes.TryGetValue(command.Scheme, out handler))
            {
                return false;
            }
            handler(command.Path, command.Parameters);
            return true;
        }
    }
}
