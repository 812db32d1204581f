// Stand-in for the publisher SDK's sharing (TJUMSocial): no social network here; it prints what would be
// shared and answers 失败, since nothing was.
using UnityEngine;

public static class TJUMSocial
{
    public static void Share(string text, CallBackInfo cb)
    {
        Debug.Log("share: " + text);
        string key = CallBackManager.Set(cb);
        CallBackManager.Get(key).Run(CallBackManager.ShareResult.失败.ToString());
    }
}
