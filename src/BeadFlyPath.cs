/*
 * A trail dot that stays idle until Fade, then fades linearly from opaque to clear over 2.2
 * seconds and destroys itself.
 */
using UnityEngine;

public class BeadFlyPath : MonoBehaviour
{
    public UnityEngine.UI.Image image;

    float duration = 0;
    float maxDuration = 2.2f;

    private void Awake()
    {
        // Starts disabled so FixedUpdate runs only after Fade sets the timer.
        enabled = false;
        image = GetComponent<UnityEngine.UI.Image>();
    }

    private void FixedUpdate()
    {
        duration -= Time.fixedDeltaTime;
        if (duration > 0)
        {
            image.color = new Color(1, 1, 1, duration / maxDuration);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Fade()
    {
        duration = maxDuration;
        enabled = true;
    }
}
