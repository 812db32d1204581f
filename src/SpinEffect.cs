using DG.Tweening;
using UnityEngine;

/// <summary>
/// The whirl shown over the wheel during a super spin.
/// </summary>
public class SpinEffect : MonoBehaviour
{
    public CanvasGroup canvasGroup;

    public static SpinEffect Create()
    {
        return PrefabManager.New("SpinEffect").GetComponent<SpinEffect>();
    }

    public void Remove()
    {
        canvasGroup.DOFade(0, 0.3f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
