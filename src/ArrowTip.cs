/*
 * Draws an aiming arrow at the cannon's position. Set stores the direction and rotates the arrow.
 * Each Update fades the arrow and eases its body length toward the distance to the screen edge
 * along that direction, capped by the drag length plus 100.
 */
using UnityEngine;

public class ArrowTip : MonoBehaviour
{
    public static ArrowTip Instance;

    public CanvasGroup canvasGroup;
    public RectTransform bodyImage;

    private float angle;
    private Vector2 Dir = Vector2.zero;

    public void Set(Vector2 dir)
    {
        Dir = dir;
        // With right as the reference, upward directions give 0 to 180 degrees, e.g. (1,1) gives
        // 45 and (-1,1) gives 135.
        angle = VectorAngle(dir, Vector3.right);
        transform.localPosition = Cannon.Instance.transform.localPosition;
        if(dir != Vector2.zero)
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        // Below 10 upward, the arrow fades out and shrinks 30% of the way per frame.
        if(Dir.y < 10)
        {
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 0, 0.3f);
            bodyImage.sizeDelta = Vector2.Lerp(bodyImage.sizeDelta, new Vector2(0, 10), 0.3f);
        }
        else
        {
            float x_e = ViewRoot.GameResolution.x / 2;
            float y_e = Mathf.Abs(transform.localPosition.y) + ViewRoot.GameResolution.y / 2;

            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 1, 0.3f);
            // Compared with cos(angle), this decides which wall the ray reaches first. With x_e
            // 360 and y_e 1000 it is about 0.339: at 60° the side wins, giving 720, and at 80° the
            // top wins, giving about 1015, each then less 100.
            float sinA = x_e / Mathf.Sqrt(Mathf.Pow(x_e, 2) + Mathf.Pow(y_e, 2));
            float cosA = 0;
            float realDis = 0;

            // Folding angles over 90 mirrors leftward aims onto the right half, so one side-wall
            // formula covers both.
            if(angle > 90)
                angle = 180 - angle;
            
            if(angle != 90)
            {
                cosA = Mathf.Cos(angle * Mathf.Deg2Rad);
                if(cosA > sinA)
                    realDis = x_e / cosA;
                else
                    realDis = y_e / Mathf.Sin(angle * Mathf.Deg2Rad);
            }
            else
                realDis = y_e;
            
            realDis -= 100;

            bodyImage.sizeDelta = Vector2.Lerp(bodyImage.sizeDelta, new Vector2(Mathf.Min(realDis, Dir.magnitude + 100), 10), 0.3f);
        }
    }

    float VectorAngle (Vector2 from, Vector2 to)
    {
        if(from == Vector2.one || to == Vector2.one)
            return 0;
        
        float angle = Vector2.Angle(from, to);

        if(Vector3.Cross(from, to).z > 0)
            angle = -angle;

        return angle;
    }
}
