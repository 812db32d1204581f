/*
 * Toggles the global sound setting on click and swaps the button's override sprite to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour
{
    public Image buttonImage;

    void Start()
    {
        Refresh();
    }

    public void OnClick()
    {
        SoundManager.SoundState = !SoundManager.SoundState;
        Refresh();
    }

    void Refresh()
    {
        if (SoundManager.SoundState)
        {
            // A null override makes the Image show its own sprite again.
            buttonImage.overrideSprite = null;
        }
        else
        {
            buttonImage.overrideSprite = SpriteManager.Load("hlddd/功能_0002_图层-66-拷贝.png");
        }
    }

}
