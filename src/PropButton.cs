/*
 * Drives a prop button for one of two consumables, showing the remaining count and a sprite that
 * depends on whether any are left. Clicking either shows an unlock hint, uses one prop through
 * GameControl, or opens the shop when none remain, then refreshes this button and the info bar.
 * Every live button registers itself in a static list on Awake and leaves it on OnDestroy, so
 * RefreshAll can update all of them after a purchase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PropButton : MonoBehaviour
{

    public enum PropType
    {
        Spin,
        Laser,
    }

    public PropType propType;

    public Text numText;
    public Image image;

    void OnDestroy()
    {
        PropButtons.Remove(this);
    }

    void Awake()
    {
        PropButtons.Add(this);
    }

	void Start ()
    {
        Refresh();
	}

    /// <summary>
    /// Each prop type has two sprites: one while its count is above zero and one for an empty
    /// stock.
    /// </summary>
    void Refresh()
    {
        switch (propType)
        {
            case PropType.Spin:
                numText.text = GameData.SpinCount.ToString();

                if (GameData.SpinCount > 0)
                {
                    image.sprite = SpriteManager.Load("hlddd/DDcaitu_0000_图层-28.png");
                }
                else
                {
                    image.sprite = SpriteManager.Load("hlddd/DDcaitu_0001_图层-28-拷贝.png");
                }
                break;
            case PropType.Laser:
                numText.text = GameData.LaserCount.ToString();

                if (GameData.LaserCount > 0)
                {
                    image.sprite = SpriteManager.Load("hlddd/DDcaitu_0003_图层-27.png");
                }
                else
                {
                    image.sprite = SpriteManager.Load("hlddd/DDcaitu_0002_图层-27-拷贝.png");
                }
                break;
            default:
                break;
        }
    }

    public void OnClick()
    {
        switch (propType)
        {
            case PropType.Spin:

                // The hint shows how many stars are still missing, e.g. StarCount 20 gives 33 - 20
                // = 13.
                if (GameData.SpinLocked)
                {
                    PromptBox.Create(transform.position, "还需要" + 
                        (33 - GameData.StarCount).ToString()
                        + "颗星星\n才能解锁", "<color=#67FF67>超级旋转</color>", "hlddd/未标题-2-恢复的_0006_图层-35.png",1);
                }
                else
                {
                    if (GameData.SpinCount > 0)
                    {
                        // The count drops only when DoSpin reports that the spin actually started,
                        // so a rejected use costs nothing.
                        if (GameControl.Instance.DoSpin())
                        {
                            GameData.SpinCount--;
                            TJGA.Use("DJ_CJXF", 1f, 1);
                        }
                    }
                    else
                    {
                        // With no spins left the click opens the shop instead of using the prop.
                        View<ShopView>.GetInstance();
                    }

                }

               
                break;
            case PropType.Laser:
                if (GameData.LaserLocked)
                {
                    PromptBox.Create(transform.position, "还需要" + (33 - GameData.StarCount).ToString()
                        + "颗星星\n才能解锁", "<color=#67FF67>引导线</color>", "hlddd/未标题-2-恢复的_0006_图层-35.png", 1);
                }
                else
                {
                    if (GameData.LaserCount > 0)
                    {
                        // Like the spin branch, LaserCount is decremented only if OpenLaserMode
                        // succeeds.
                        if (GameControl.Instance.OpenLaserMode())
                        {
                            GameData.LaserCount--;
                            TJGA.Use("DJ_YDX", 1f, 1);
                        }
                    }
                    else
                    {
                        View<ShopView>.GetInstance();
                    }
                }
                break;
            default:
                break;
        }
        // Runs after every branch, including the locked and shop branches, so the shown count
        // always matches GameData.
        Refresh();
        InfoBar.RefreshAll();
    }

    /// <summary>
    /// Static registry filled in Awake and emptied in OnDestroy; RefreshAll walks it in insertion
    /// order.
    /// </summary>
    static List<PropButton> PropButtons = new List<PropButton>();
    public static void RefreshAll()
    {
        foreach (var item in PropButtons)
        {
            item.Refresh();
        }
    }
}
