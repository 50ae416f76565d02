// Stand-in for the Flurry analytics plug-in, written from its callers in src/. The service is unreachable here: each
// event is printed as it is logged.
using UnityEngine;

public class FlurryAnalytics
{
    static FlurryAnalytics instance;

    public static FlurryAnalytics Instance() { return instance ?? (instance = new FlurryAnalytics()); }

    public void LogEvent(string eventName) { Debug.Log("Flurry event: " + eventName); }
}
