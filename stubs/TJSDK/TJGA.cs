// Stand-in for the publisher SDK's analytics (TJGA): prints each event it is given.
using UnityEngine;

public static class TJGA
{
    public static void StartLevel(string level) { Debug.Log("analytics: start " + level); }
    public static void FinishLevel(string level) { Debug.Log("analytics: finish " + level); }
    public static void FailLevel(string level, string reason) { Debug.Log("analytics: fail " + level + " " + reason); }
    public static void Use(string item, float price, int count) { Debug.Log("analytics: use " + item + " x" + count); }
    public static void Event(string name) { Debug.Log("analytics: event " + name); }
    public static void SetUserLevel(int level) { Debug.Log("analytics: user level " + level); }
}
