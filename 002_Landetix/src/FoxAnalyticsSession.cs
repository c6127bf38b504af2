using UnityEngine;

public class FoxAnalyticsSession : MonoBehaviour
{
    void Awake()
    {
        // Reports a session as soon as the component is created, which counts as launch.
        FoxPlugin.sendStartSession();
    }

    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="pause">If set to <c>true</c> pause.</param>
    void OnApplicationPause(bool pause)
    {
        // Only resuming starts a new session; pausing reports nothing.
        if (!pause) {
            FoxPlugin.sendStartSession();
        }
    }
}
