/*
 * Plays a praise sound and shows one of five praise images picked at random, sliding it up from
 * below the game view into the centre and then on out of the top before destroying itself. During
 * a Preread pass only this component is removed, so nothing is parented or animated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ScorePrompt : MonoBehaviour
{
    public Image infoImage;

    void Awake()
    {
        if (ViewRoot.Preread)
        {
            Destroy(this);
            return;
        }

        transform.SetParent(View<GameView>.Current.transform, false);
    }

    IEnumerator Start ()
    {
        SoundManager.Play(SoundManager.SoundType.compliment, 1f);

        string name = null;
        // The int overload of Random.Range returns 0 through 4, so exactly one of the five cases
        // always sets name.
        switch (Random.Range(0,5))
        {
            case 0:
                name = "hlddd/未标题-2-恢复的_0000_干得漂亮！-拷贝.png";
                break;
            case 1:
                name = "hlddd/未标题-2-恢复的_0001_不错！-拷贝.png";
                break;
            case 2:
                name = "hlddd/未标题-2-恢复的_0002_完美！-拷贝-2.png";
                break;
            case 3:
                name = "hlddd/未标题-2-恢复的_0003_很好！.png";
                break;
            case 4:
                name = "hlddd/未标题-2-恢复的_0004_非常好！.png";
                break;
        }
        infoImage.sprite = SpriteManager.Load(name);
        infoImage.SetNativeSize();
       

        transform.localPosition = Vector2.down * ViewRoot.GameResolution.y;
        // Waits one frame before the tween starts from the off-screen position set above.
        yield return 1;
        transform.DOLocalMoveY(0f, 0.9f);
        // The slide in takes 0.9 s, so the image rests at the centre for about 0.3 s before
        // leaving.
        yield return new WaitForSeconds(1.2f);
        transform.DOLocalMoveY(ViewRoot.GameResolution.y, 0.9f).OnComplete(delegate {
            Destroy(gameObject);
        });
    }

}
