/*
 * Flashes a translucent white overlay: it fades in to 70% alpha over 0.2 s, starts fading out
 * after 0.3 s, and the object is destroyed as the 0.5 s fade-out ends.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenEffect : MonoBehaviour
{
    public Image image;

    void Awake()
    {
        if (ViewRoot.Preread)
        {
            Destroy(this);
            return;
        }
    }

    IEnumerator Start () {

        image.color = new Color(1f, 1f, 1f, 0f);
        image.DOColor(new Color(1f, 1f, 1f, 0.7f), 0.2f);

        yield return new WaitForSeconds(0.3f);
        image.DOColor(new Color(1f, 1f, 1f, 0f), 0.5f);
        Destroy(gameObject, 0.5f);
    }

    void Update()
    {
        // Moving to the last sibling every frame keeps the flash drawn above any UI added under
        // the same parent.
        transform.SetAsLastSibling();
    }

}
