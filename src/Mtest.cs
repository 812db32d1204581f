/*
 * Coordinates up to three StarEF objects and their Target anchors, and exposes itself through the
 * static Instance that the stars read every frame. Sending an idle star to its target, through
 * MoveStar or the Q key, makes the star raise AchieveNum. The AchieveNum setter then lays the
 * targets out again and rescales the stars for the new count. SetSuccess (the W key) switches the
 * stars to the orbit state. The first star later calls SetSuccess1 back, which tweens every star
 * to a final slot and ends it. RotationStar keeps RotateSpeed swinging between negative and
 * positive values forever, and the stars use that value for their spin.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Mtest : MonoBehaviour
{
    public static Mtest Instance;

    public ParticleSystem ps;
    public Transform[] Target;

    public float RotateSpeed;

    public Vector3 CenterPoint;

    public StarEF[] Star;

    /// <summary>
    /// Starts at 1. Each star sent by StarEF.MoveStar adds one, so the first move makes it 2.
    /// </summary>
    public int achievenum = 1;
    public int AchieveNum
    {
        get { return achievenum; }
        set
        {
            // The layout for the new count runs before the value is stored. Only 2 and 3 have
            // layouts; any other value just stores.
            switch (value)
            {
                // With StarEF.Scale at 24, Target[0] tweens to (14.4, -14.4, 0) over 1.6 s after a
                // 1 s delay, and Target[1] jumps straight to (-14.4, 14.4, 0).
                case 2:
                    Star[0].transform.DOScale(Vector3.one * 0.3f, 2).SetDelay(1).SetEase(Ease.Linear);
                    Star[1].transform.DOScale(Vector3.one * 0.3f, 2).SetEase(Ease.Linear);
                    Target[0].DOLocalMove(new Vector3(0.6f, -0.6f, 0) * StarEF.Scale, 1.6f).SetDelay(1).SetEase(Ease.Linear);
                    Target[1].localPosition = new Vector3(-0.6f, 0.6f, 0) * StarEF.Scale;
                    break;
                case 3:
                    Star[0].transform.DOScale(Vector3.one * 0.25f, 2).SetDelay(1).SetEase(Ease.Linear);
                    // A star already in _state2 has arrived and is parented to its target, so it
                    // shrinks at once. A star still flying waits 1 s.
                    if (Star[1].State == StarEF.state._state2)
                        Star[1].transform.DOScale(Vector3.one * 0.25f, 2).SetEase(Ease.Linear);
                    else
                        Star[1].transform.DOScale(Vector3.one * 0.25f, 2).SetDelay(1).SetEase(Ease.Linear);
                    Star[2].transform.DOScale(Vector3.one * 0.25f, 2);
                    Target[0].DOLocalMove(new Vector3(0.8f, -0.44f, 0) * StarEF.Scale, 1.6f).SetDelay(1).SetEase(Ease.Linear);
                    // An arrived star's target is tweened so the star slides with it. A star still
                    // in flight gets its target moved instantly, and it steers toward the new
                    // spot.
                    if (Star[1].State == StarEF.state._state2)
                        Target[1].DOLocalMove(new Vector3(-0.8f, -0.44f, 0) * StarEF.Scale, 1.6f).SetDelay(1).SetEase(Ease.Linear);
                    else
                        Target[1].localPosition = new Vector3(-0.8f, -0.44f, 0) * StarEF.Scale;
                    Target[2].localPosition = new Vector3(0, 0.8f, 0) * StarEF.Scale;
                    break;
                default:
                    break;
            }
            achievenum = value;
        }
    }

    private void Awake()
    {
        // Records Target[0]'s world position before any layout tween moves it. Instance is set
        // here because StarEF.Update dereferences Mtest.Instance every frame.
        CenterPoint = Target[0].position;
        Instance = this;
    }

    private void Start()
    {
        RotationStar();
    }
    /// <summary>
    /// Only a star still in _state0 is sent. It is reparented under this object before
    /// StarEF.MoveStar raises AchieveNum.
    /// </summary>
    public void MoveStar(int i)
    {
        if(Star[i].State == StarEF.state._state0)
        {
            Instance.Star[i].transform.SetParent(this.transform);
            Star[i].MoveStar(Target[i]);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            // Sends only the first idle star in index order, so each Q press moves at most one
            // star.
            for (int i = 0; i < 3; i++)
            {
                if (Star[i].State == StarEF.state._state0)
                {
                    Star[i].MoveStar(Target[i]);

                    break;
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.W))
            SetSuccess();
    }

    void RotationStar()
    {
        // Tweens from about -90 to about +90, then back, and the second OnComplete calls
        // RotationStar again, so the swing never stops. Each leg lasts 10 to 20 s with OutCirc, so
        // the speed changes fastest at the start of each leg.
        DOTween.To(ChangeValue, UnityEngine.Random.Range(-100f, -80f), UnityEngine.Random.Range(80f, 100f), UnityEngine.Random.Range(10f, 20f)).SetEase(Ease.OutCirc).OnComplete(()=> {
            DOTween.To(ChangeValue, UnityEngine.Random.Range(80f, 100f), UnityEngine.Random.Range(-100f, -80f), UnityEngine.Random.Range(10f, 20f)).SetEase(Ease.OutCirc).OnComplete(RotationStar);
        }
        );
    }

    void ChangeValue(float _value)
    {
        RotateSpeed =  _value;
    }

    public void SetSuccess()
    {
        ps.Play();
        // Stops the layout tweens on the targets, so the orbit code in StarEF can write their
        // localPosition each frame without a tween overwriting it.
        foreach (var item in Target)
        {
            item.transform.DOKill();
        }
        for (int i = 0; i < AchieveNum; i++)
        {
            // Only star 0 orbits. Its radius is its target's distance from the parent origin, and
            // its radian comes from Angle360. For example, a target at (0, -14.4) gives 270°,
            // which is about 4.71 rad. The other stars get the previous target as target2, so in
            // _state3 each drags its own target after the one before it, forming a chain.
            if (i == 0)
            {
                Star[i].target = Target[i];
                Star[i].radius = (Target[i].localPosition - new Vector3(0, 0, 0)).magnitude;
                Star[i].radian = MyFunction.Angle360(Target[i].localPosition) * Mathf.Deg2Rad;
            }
            else Star[i].target2 = Target[i-1];
            Star[i].State = StarEF.state._state3;
            Star[i].transform.DOKill();
            Star[i].transform.DOScale(Vector3.one * 0.8f,1.5f).SetEase(Ease.Linear);
        }
    }
    
    /// <summary>
    /// StarEF calls this from its _state3 branch. Setting every star to _state4 here means that
    /// branch does not run again on the next frame.
    /// </summary>
    public void SetSuccess1()
    {
        for (int i = 0; i < AchieveNum; i++)
        {
            Star[i].radius = (Target[i].localPosition - new Vector3(0, 0, 0)).magnitude;
            Star[i].radian = MyFunction.Angle360(Target[i].localPosition) * Mathf.Deg2Rad;
            Star[i].State = StarEF.state._state4;
        }
        // Final slots sit symmetric around 90° at radius near 11.7 to 11.9 times Scale; with three
        // stars they are 125°, 90° and 55°. Durations of 0.8, 0.9 and 1 s and End delays of 0, 0.1
        // and 0.2 s stagger the finish. Each tween feeds v from 0 to 1 into MoveStar2.
        switch (AchieveNum)
        {
            case 1:
                Star[0].targetradian = 90 * Mathf.Deg2Rad;
                Star[0].targetradius = 11.9f * StarEF.Scale;
                DOTween.To(Star[0].MoveStar2, 0, 1, 0.8f).OnComplete(() => {
                    Star[0].End(0);
                });
                break;
            case 2:
                Star[0].targetradian = 110 * Mathf.Deg2Rad;
                Star[0].targetradius = 11.7f * StarEF.Scale;
                DOTween.To(Star[0].MoveStar2, 0, 1, 0.8f).OnComplete(() => {
                    Star[0].End(0);
                });
                Star[1].targetradian = 70 * Mathf.Deg2Rad;
                Star[1].targetradius = 11.7f * StarEF.Scale;
                DOTween.To(Star[1].MoveStar2, 0, 1, 0.9f).OnComplete(() => {
                    Star[1].End(0.1f);
                });
                break;
            case 3:
                Star[0].targetradian = 125 * Mathf.Deg2Rad;
                Star[0].targetradius = 11.7f * StarEF.Scale;
                DOTween.To(Star[0].MoveStar2, 0, 1, 0.8f).OnComplete(() => {
                    Star[0].End(0);
                });
                Star[1].targetradian = 90 * Mathf.Deg2Rad;
                Star[1].targetradius = 11.9f * StarEF.Scale;
                DOTween.To(Star[1].MoveStar2, 0, 1, 0.9f).OnComplete(() => {
                    Star[1].End(0.1f);
                });
                Star[2].targetradian = 55 * Mathf.Deg2Rad;
                Star[2].targetradius = 11.7f * StarEF.Scale;
                DOTween.To(Star[2].MoveStar2, 0, 1, 1f).OnComplete(() => {
                    Star[2].End(0.2f);
                });
                break;
            default:
                break;
        }
    }
}
