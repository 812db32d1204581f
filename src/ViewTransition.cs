/*
 * Covers the screen with a black image under ViewRoot and fades it in over 0.2 s. After a further
 * delay it runs the action, fades the cover out over 0.2 s and destroys it. Cover only builds the
 * object; the Start coroutine drives the whole sequence.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen cover: fades in over the current view, runs the action, fades out and goes.
/// </summary>
public class ViewTransition : MonoBehaviour
{
    const float FadeTime = 0.2f;

    Action action;
    float delay;
    CanvasGroup canvasGroup;

    public static void Cover(Action action, float delay = 0f)
    {
        var go = new GameObject("ViewTransition");
        go.transform.SetParent(ViewRoot.Main.transform, false);
        go.AddComponent<Image>().color = new Color(0, 0, 0, 1);
        ((RectTransform)go.transform).sizeDelta = ViewRoot.GameResolution;
        var vt = go.AddComponent<ViewTransition>();
        vt.canvasGroup = go.AddComponent<CanvasGroup>();
        vt.canvasGroup.alpha = 0;
        vt.action = action;
        vt.delay = delay;
    }

    IEnumerator Start()
    {
        canvasGroup.DOFade(1, FadeTime);
        yield return new WaitForSeconds(FadeTime + delay);
        action();
        // Moves the cover back to the top, since the action may have added views above it, as
        // IntoView does.
        transform.SetAsLastSibling();
        canvasGroup.DOFade(0, FadeTime);
        yield return new WaitForSeconds(FadeTime);
        Destroy(gameObject);
    }
}
