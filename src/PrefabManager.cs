/*
 * Caches prefabs from Resources by path. Init preloads every path listed, one per line, in the
 * PrefabList text asset. Load fills the cache lazily, and New instantiates the cached prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabManager : MonoBehaviour
{
    private static Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

    public const string FileName = "PrefabList";
    public const string Filter = "prefab";

    private static bool isInit = false;

    public static void Init()
    {
        if(isInit) return;

        string[] strs = Resources.Load<TextAsset>(FileName).text.Split('\n');
        foreach(string path in strs)
            Prefabs[path] = Resources.Load<GameObject>(path);

        isInit = true;
    }

    public static GameObject Load(string path)
    {
        // Whatever Resources.Load returns is cached, so each path is fetched at most once.
        if(!Prefabs.ContainsKey(path))
            Prefabs[path] = Resources.Load<GameObject>(path);

        return Prefabs[path];
    }

    public static GameObject New(string path)
    {
        return GameObject.Instantiate(Load(path)) as GameObject;
    }
}
