/*
 * Star counter for endless mode. When enabled, it follows BeadWheel each physics step; SetNum
 * turns that following off.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfinityStar : MonoBehaviour
{
    public Text starNumText;
    public ParticleSystem Ps;

    public void SetNum(int num)
    {
        this.enabled = false;
        if (num < 0)
        {
            starNumText.text = string.Empty;
        }
        else
        {
            starNumText.text = string.Empty + num;
        }
    }

    public void DoMove()
    {
        this.enabled = true;
        Ps.Play();
    }

    void FixedUpdate()
    {
        // Moves 8% of the remaining distance each physics step, so the star eases in and slows as
        // it nears the wheel. Its scale matches the wheel times 0.4.
        transform.position = Vector2.Lerp(transform.position, BeadWheel.Instance.transform.position, 0.08f);
        transform.localScale = BeadWheel.Instance.transform.localScale * 0.4f;
    }
}
