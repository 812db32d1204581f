// Stand-in for the publisher SDK's ads (TJAD): no ad network here; it prints the ad it would show, and a
// rewarded ad answers that it was shown to the end.
using UnityEngine;

public static class TJAD
{
    public static void NormalAD()
    {
        Debug.Log("ad: interstitial");
    }

    public static void IncentAD(CallBackInfo cb)
    {
        Debug.Log("ad: rewarded");
        string key = CallBackManager.Set(cb);
        CallBackManager.Get(key).Run(CallBackManager.ADResult.展示结束.ToString());
    }
}
