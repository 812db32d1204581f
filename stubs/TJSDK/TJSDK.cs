// Stand-in for the publisher SDK's payment and toast (TJSDK): no store here, so every payment answers
// 失败 (unpaid); only a test's own call to SetPayAnswer can change that answer.
using UnityEngine;

public static class TJSDK
{
    static CallBackManager.PayResult payAnswer = CallBackManager.PayResult.失败;

    /// <summary>For tests only: the answer that following payments give.</summary>
    public static void SetPayAnswer(CallBackManager.PayResult answer)
    {
        payAnswer = answer;
    }

    public static void Pay(int price, CallBackInfo cb, string desc)
    {
        Debug.Log("pay: " + desc + " for " + price + ": " + payAnswer);
        string key = CallBackManager.Set(cb);
        CallBackManager.Get(key).Run(payAnswer.ToString());
    }

    public static void ShowMessage(string message)
    {
        Debug.Log("toast: " + message);
    }
}
