/*
 * Shows the shop as an overlay: the background fades to 75% black while the button group slides in
 * from one screen width to the left. Close and the ESC handler both remove the current view.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopView : View<ShopView>
{
    public Image bgImage;
    public GameObject buttonGO;

    void Start()
    {
        base.Start();
        StartCoroutine(MoveIn());
    }

    public override void OnCurrentViewESC()
    {
        ViewRoot.Main.RemoveCurrentView();
    }

    IEnumerator MoveIn()
    {
        bgImage.color = Color.clear;
        // Moved off screen before the first frame so the buttons are not seen in place before
        // sliding in.
        buttonGO.transform.localPosition += Vector3.left * ViewRoot.GameResolution.x;
        yield return 1;
        bgImage.DOColor(new Color(0f, 0f, 0f, 0.75f), 0.6f);


        // The buttons start moving 0.4 s into the 0.6 s fade and arrive in 0.3 s.
        yield return new WaitForSeconds(0.4f);
        buttonGO.transform.DOLocalMoveX(0f, 0.3f);

    }

    public void Close()
    {
        ViewRoot.Main.RemoveCurrentView();
    }


}
