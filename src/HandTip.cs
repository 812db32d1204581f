/*
 * Animated tutorial hand. Create spawns it, positions it and sets its approach angle, distance and
 * loop count. Start then builds a tween sequence in which the hand moves in to the target, a touch
 * mark pulses, and the hand moves back out. When every loop has finished, the object destroys
 * itself.
 */
using DG.Tweening;
using UnityEngine;

public class HandTip : MonoBehaviour
{
    public static HandTip Instance;

    public GameObject handGO;
    public GameObject touchGO;

    private float angle;
    private float delta;
    private int num;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The start offset lies delta units away along angle. With the defaults 296° and 120 it is
        // about (52.6, -107.9), below and to the right.
        Vector2 p = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) * delta;

        handGO.transform.localPosition = p;
        handGO.transform.rotation = Quaternion.Euler(0, 0, angle);
        touchGO.transform.localScale = Vector3.zero;

        // SetLoops(num) plays the whole cycle num times; OnComplete runs only after the last
        // cycle.
        DOTween.Sequence().Append(handGO.transform.DOLocalMove(Vector2.zero, 0.7f)).Append(touchGO.transform.DOScale(Vector3.one, 0.3f)).Append(touchGO.transform.DOScale(Vector3.zero, 0.3f))
            .Append(handGO.transform.DOLocalMove(p, 0.7f)).SetLoops(num).OnComplete(() =>
            {
                Destroy(gameObject);
            });
    }

    public static HandTip Create(Vector2 pos, float a = 296f, float d = 120f, int n = 3)
    {
        var go = PrefabManager.New("HandTip");
        // The fields are set in Create, before Start runs, because Start reads them to build the
        // sequence.
        Instance.transform.SetParent(ViewRoot.Main.CurrentView.transform, false);
        Instance.transform.position = pos;
        Instance.angle = a;
        Instance.delta = d;
        Instance.num = n;
        return Instance;
    }
}
