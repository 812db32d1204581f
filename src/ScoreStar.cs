/*
 * Moves a star from its launch point toward BeadWheel's star container, starting with a push along
 * shotDir that fades while a pull toward the target takes over. Shot sets the direction and
 * callback and enables the component; FixedUpdate disables it again and runs the callback on
 * arrival.
 */
using UnityEngine;

public class ScoreStar : MonoBehaviour
{
    Vector2 shotDir;
    float centerSpeed;

    System.Action endToDo;

    public void Shot(Vector2 dir, System.Action todo = null)
    {
        shotDir = dir;
        enabled = true;
        centerSpeed = 3f;
        endToDo = todo;
    }

    float k = 2f;

    void FixedUpdate()
    {
        // k eases from 2 toward 0.9, so shotDir shrinks toward a length of 0.05 fast at first and
        // slower later.
        k = Mathf.Lerp(k, 0.9f, 9f * Time.fixedDeltaTime);
        shotDir = Vector2.Lerp(shotDir, shotDir.normalized * 0.05f, k * Time.fixedDeltaTime);
        Vector2 hv = (Vector2)BeadWheel.Instance.starContent.position - (Vector2)transform.position;
        hv = hv * centerSpeed * Time.fixedDeltaTime + shotDir * Time.fixedDeltaTime;
        // Each step's movement is capped at 0.4 units, so a far target is approached at bounded
        // speed.
        transform.position += (Vector3)hv.normalized * Mathf.Min(hv.magnitude, 0.4f);

        // Arrival is within 58 UI units converted by WorldScale; disabling here means endToDo runs
        // only once per Shot.
        if (Vector2.Distance(transform.position, BeadWheel.Instance.starContent.position) < 58f / ViewRoot.WorldScale)
        {
            enabled = false;
            if (endToDo != null)
            {
                endToDo();
            }
        }
    }

}
