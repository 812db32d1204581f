/*
 * Keeps callback bundles in a static table under string keys, so code can store a bundle, pass the
 * key along, and later fetch it again. Fetching normally also removes it. Each bundle maps names
 * to delegates that can be combined and then run by name.
 */
using System.Collections;
using UnityEngine;

public class CallBackManager : MonoBehaviour
{

    public enum ShareResult
    {
        成功,
        失败,
    }

    public enum ADResult
    {
        点击,
        关闭,
        开始展示,
        展示结束,
        没有广告,
    }

    public enum RestoreResult
    {
        成功,
        失败,
    }

    public enum PayResult
    {
        成功,
        失败,
        错误,
    }

    static Hashtable CallBacks = new Hashtable();
    public static string Set(CallBackInfo cbi)
    {
        if (cbi == null)
        {
            cbi = new CallBackInfo();
        }
        // The key is "id" plus the bundle's hash code, so storing the same instance twice
        // overwrites one entry. A null argument is replaced first, so the caller still gets a key,
        // bound to an empty bundle.
        string key = "id" + cbi.GetHashCode();
        CallBacks[key] = cbi;
        return key;
    }

    public static CallBackInfo Get(string key , bool clear = true)
    {
        CallBackInfo data = (CallBackInfo)CallBacks[key];
        if (clear)
        {
            CallBacks.Remove(key);
        }
        // A missing or already-removed key gives a fresh empty bundle instead of null, so calling
        // Run on the result does nothing.
        if (data == null)
        {
            data = new CallBackInfo();
        }
        return data;
    }
}

public class CallBackInfo
{
    private Hashtable callbacks = new Hashtable();

    public void Set(string key, System.Action value)
    {
        callbacks[key] = value;
    }

    public System.Action Get(string key)
    {
        return (System.Action)callbacks[key];
    }

    public void Add(string key, System.Action value)
    {
        // Get returns null for an unknown name, and null plus a delegate is that delegate, so the
        // first Add under a name acts like Set.
        Set(key, Get(key) + value);
    }
    public void Run(string key)
    {
        System.Action data = (System.Action)callbacks[key];
        if (data != null)
        {
            data();
        }
    }
}
