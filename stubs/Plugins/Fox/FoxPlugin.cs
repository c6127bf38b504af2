// Stand-in for the Fox ad-conversion and analytics plug-in. Its measuring service is not rebuilt:
// the session starts, LTV points and their parameters the game sends are handed to no one, and the
// parameters given before an LTV point are dropped with it, as the plug-in clears them once sent.
using System.Collections.Generic;

public static class FoxPlugin
{
    private static readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

    public static void sendStartSession()
    {
    }

    public static void addParameter(string name, string value)
    {
        parameters[name] = value;
    }

    public static void sendLtv(int ltvId)
    {
        parameters.Clear();
    }
}
