/*
 * Failure screen shown after a game over. On start it fills in the message and revive option for
 * the current failure, then plays a staggered intro: the background darkens, the plate slides in
 * from the left, and its children pop in one by one. A first failure shows a hand hint over the
 * plate's second child. Its buttons revive the player or go back to level selection.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameFailedView : View<GameFailedView>
{
    public Image bgImage;
    public GameObject aiyoGO;
    public GameObject infoGO;
    public GameObject plateGO;

    public Text infoText;

    public Text revivePriceText;

    public Image reviveImage;

    // Use this for initialization
    void Start()
    {
        base.Start();

        Refresh();

        StartCoroutine(moveIn());
    }

    public override void Refresh()
    {
        base.Refresh();

        // Sets the message for wall and skull game overs; other types leave the text as it is.
        switch (GameControl.Instance.gameOverType)
        {
            case GameControl.GameOverType.none:
                break;
            case GameControl.GameOverType.wall:
                infoText.text = "豆 豆 撞 到 墙 上 了";
                break;
            case GameControl.GameOverType.skull:
                infoText.text = "豆 豆 撞 到 鬼 上 了";
                break;

            default:
                break;
        }

        revivePriceText.gameObject.SetActive(false);
        // On the first failure the revive cost stays hidden and the default revive image is kept.
        if (GameData.FailCount == 1) {
            return;
        }

        // With no spins left, the price is shown if ad revives remain; otherwise the image
        // switches to the ad version.
        if (GameData.SpinCount <= 0)
        {
            if (GameControl.Instance.adReviveCount > 0)
            {
                revivePriceText.gameObject.SetActive(true);
            }
            else
            {
                reviveImage.sprite = SpriteManager.Load("hlddd/1_0005_旋转ADS.png");
            }
        }
    }

    IEnumerator moveIn()
    {
        // The original plate position is saved so the plate can slide back to it after being moved
        // one screen width to the left.
        Vector2 plateGOPos = plateGO.transform.localPosition;

        bgImage.color = Color.clear;
        aiyoGO.transform.localScale = Vector3.zero;
        infoGO.transform.localScale = Vector3.zero;
        foreach (Transform child in plateGO.transform)
        {
            child.localScale = Vector3.zero;
        }
        plateGO.transform.localPosition += Vector3.left * ViewRoot.GameResolution.x;


        bgImage.DOColor(new Color(0, 0, 0, 0.5f), 1.5f);
        plateGO.transform.DOLocalMove(plateGOPos, 0.3f);
        yield return new WaitForSeconds(0.2f);
        aiyoGO.transform.DOScale(Vector3.one, 0.2f);
        yield return new WaitForSeconds(0.2f);
        infoGO.transform.DOScale(Vector3.one, 0.2f);
        // Each plate child starts scaling 0.2 s after the one before it, so the intro length grows
        // with the number of children.
        foreach (Transform item in plateGO.transform)
        {
            yield return new WaitForSeconds(0.2f);
            item.transform.DOScale(Vector3.one, 0.2f);
        }

        if (GameData.FailCount == 1) {
            // Child index 1 must exist, so the plate needs at least two children.
            HandTip.Create(plateGO.transform.GetChild(1).position);    
        }
    }

    public void Revive()
    {

        // After the revive, the info bar and prop buttons refresh so the counts they show match
        // the new state.
        GameControl.Instance.DoRevive();

        InfoBar.RefreshAll();

        PropButton.RefreshAll();
    }

    public void GameOut()
    {
        ViewTransition.Cover(delegate()
        {
            ViewRoot.Main.ReturnTo(View<SelectLevelView>.Info);
        });
    }

    public override void OnCurrentViewESC()
    {
        ViewTransition.Cover(delegate()
        {
            ViewRoot.Main.ReturnTo(View<SelectLevelView>.Info);
        });
    }
}
