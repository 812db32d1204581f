/*
 * Sells a fixed number of one prop for a price: OnClick registers a success handler and starts a
 * payment through TJSDK. Only that handler changes GameData, adding num to the matching count and
 * refreshing the info bar and every prop button.
 */
using UnityEngine;

public class ShopProductItem : MonoBehaviour
{
    public enum ProductType
    {
        laser,spin
    }

    public ProductType productType;
    public int num;
    public int price;

    public void OnClick()
    {
        CallBackInfo cbi = new CallBackInfo();

        switch (productType)
        {
            case ProductType.laser:

                // The handler is keyed by the name of the success PayResult value, so GameData
                // changes only if the payment reports that result.
                cbi.Add(CallBackManager.PayResult.成功.ToString(), delegate {
                    GameData.LaserCount+= num;
                    TJSDK.ShowMessage("购买成功");
                    SoundManager.Play(SoundManager.SoundType.purchase_confirmation, 1f);
                    InfoBar.RefreshAll();
                    PropButton.RefreshAll();
                });

                // The description passed to the payment is the quantity followed by the prop's
                // label.
                TJSDK.Pay(price, cbi, num + "个引导线");

                break;
            case ProductType.spin:

                cbi.Add(CallBackManager.PayResult.成功.ToString(), delegate {
                    GameData.SpinCount += num;
                    TJSDK.ShowMessage("购买成功");
                    SoundManager.Play(SoundManager.SoundType.purchase_confirmation, 1f);
                    InfoBar.RefreshAll();
                    PropButton.RefreshAll();
                });

                TJSDK.Pay(price, cbi, num + "个超级旋转");
                break;
            default:
                break;
        }
    }


}
