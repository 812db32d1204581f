/*
 * Runs each star as a state machine in Update, using the state values set by Mtest and by the
 * star's own methods. _state1 steers toward target, _state2 and _state4 spin in place, _state3
 * either orbits target or drags it toward target2, and _state5 spins at half speed. Spin rates
 * come from Mtest.Instance.RotateSpeed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StarEF : MonoBehaviour
{
    /// <summary>
    /// Shared by all stars. Every layout distance in Mtest and here is multiplied by it, so 0.6
    /// means 14.4 units.
    /// </summary>
    public static float Scale = 24;
    public enum state
    {
        _state0,
        _state1,
        _state2,
        _state3,
        _state4,
        _state5,
    }
    public state State ;

    public ParticleSystem Ps;

    public Transform target;
    public Transform target2;

    Vector3 targetdirection;
    Vector2 direction;
    float distance;
    public Vector3 targetPos;

    public float radius;
    public float radian;
    public float targetradius;
    public float targetradian;

    public Text starNumText;

    private void Update()
    {
        if(State == state._state2 || State == state._state4) //选中状态
        {
            transform.Rotate(new Vector3(0, 0, Mtest.Instance.RotateSpeed * Time.deltaTime));
        }
        else if(State == state._state1)
        {
            // Direction eases toward the unit vector to the target at a rate of 2 per second. The
            // step is 1.7 times the distance per second, so the star slows as it closes in. Within
            // 0.2 units it parents to the target, tweens to local zero and becomes _state2.
            distance = MyFunction.Distance(target.position, transform.position);
            if (distance > 0.2f)
            {
                targetdirection = target.position - transform.position;
                targetdirection.z = 0;
                targetdirection = targetdirection.normalized;
                direction.x += (targetdirection.x - direction.x) * Time.deltaTime * 2;
                direction.y += (targetdirection.y - direction.y) * Time.deltaTime * 2;
                
                transform.Translate(direction.normalized * Time.deltaTime * distance * 1.7f, Space.World);
            }
            else
            {
                transform.SetParent(target);
                transform.DOLocalMove(Vector3.zero, 1);
                State = state._state2;
            }
            // Spin is multiplied by the distance, floored at 1, so a far star turns faster.
            transform.Rotate(new Vector3(0, 0, Mtest.Instance.RotateSpeed * Time.deltaTime * Mathf.Max(1, distance)));
        }
        else if(State == state._state3)
        {
            if(target2 != null)//下一个目标点不为空
            {
                // Reparenting happens only once, because after the first frame the parent already
                // equals target.
                if(transform.parent != target) //设置移动更新点
                {
                    transform.SetParent(target);
                    transform.DOLocalMove(Vector3.zero, 1);
                }
                distance = MyFunction.Distance(target2.position, target.position);
                targetdirection = target2.position - target.position;
                targetdirection.z = 0;
                targetdirection = targetdirection.normalized;
                // The blend rate of 15 per second turns the follower quickly. Translate without a
                // Space argument moves target in its own local axes, at 8 times the gap per
                // second.
                direction.x += (targetdirection.x - direction.x) * Time.deltaTime * 15;
                direction.y += (targetdirection.y - direction.y) * Time.deltaTime * 15;
              
                target.Translate(direction.normalized * Time.deltaTime * distance*8 );
            }
            else if(radius < 6*Scale || (int)(radian*57.29578f) >= 15)
            {
                targetPos = new Vector3(Mathf.Cos(radian), Mathf.Sin(radian), 0) * radius;

                target.localPosition = targetPos;
                radian = Mathf.Repeat(radian + Time.deltaTime * (15-radius/Scale), 2 * Mathf.PI); ;
                radius += Time.deltaTime *(6*Scale-radius/2);
            }
            else
            {
                Mtest.Instance.SetSuccess1();
            }
        }
        else if (State == state._state5)
        {
            transform.Rotate(new Vector3(0, 0, Mtest.Instance.RotateSpeed/2 * Time.deltaTime));
        }
    }

    public void MoveStar(Transform t)
    {
        Mtest.Instance.AchieveNum++;
        Ps.Play();
        target= t;
        // The starting heading is random, with y never positive, so the star first drifts downward
        // before steering.
        direction = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 0f));
        State = state._state1;
    }

    public void MoveStar2(float v)
    {
        // The angle goes to targetradian plus one full turn, with 3° added. The radius goes to 1.5
        // * Scale (36) short of the slot. When v is exactly 1, an OutBack tween takes the star
        // from that short point to the exact slot, for example 11.9 * 24 = 285.6 at 90°.
        float _radian = Mathf.Lerp(radian,targetradian +2*Mathf.PI,v) + 3*Mathf.Deg2Rad;
        float _radius = Mathf.Lerp(radius, targetradius-1.5f*Scale,v);
        targetPos= new Vector3(Mathf.Cos(_radian), Mathf.Sin(_radian), 0) * _radius;
        target.localPosition = targetPos;
        if(v == 1)
        {
            targetPos = new Vector3(Mathf.Cos(targetradian), Mathf.Sin(targetradian), 0) * targetradius;
            target.transform.DOLocalMove(targetPos,2).SetEase(Ease.OutBack);
        }
    }

    public void End(float _delay)
    {
        // After the delay, the particle system and its children are doubled in size and played.
        // The star then bounces to scale 1 and becomes _state5.
        StartCoroutine(MyFunction.DelayDo(() =>
        {
            Ps.transform.localScale = Vector3.one * 2;
            foreach (Transform child in Ps.transform) child.localScale = Vector3.one * 2;
            Ps.Play();
            transform.DOScale(Vector3.one * 1, 0.3f).SetEase(Ease.OutBack).OnComplete(()=> {
                State = StarEF.state._state5;
            });
        }, _delay));
        
            
    }

    public void SetNum(int num)
    {
        // A negative number clears the label; zero and above are shown as digits.
        if(num < 0)
        {
            starNumText.text = string.Empty;
        }
        else
        {
            starNumText.text = string.Empty + num;
        }
    }
}
