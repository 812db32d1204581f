/*
 * Spins the object about the z axis with a velocity that decays under angularDrag. FixedUpdate
 * advances a target rotation, and Update eases the visible rotation 60% of the way toward it each
 * frame while the spin lasts.
 */
using UnityEngine;

public class RotateAnimation : MonoBehaviour {

    public float angularVelocity;
    public float angularDrag;

    Quaternion targetRotation = Quaternion.identity;

    void Awake()
    {
        targetRotation = transform.rotation;
    }

    void Update()
    {
        if (Mathf.Abs(angularVelocity) > 0f)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, 0.6f);
        }
    }

    void FixedUpdate ()
    {
        if (Mathf.Abs(angularVelocity) > 0.01f)
        {
            // Per step the velocity is scaled by (1 - drag)^dt, so over one second it falls by the
            // factor 1 - drag; e.g. drag 0.5 halves it each second, whatever the step size.
            angularVelocity *= Mathf.Pow(Mathf.Clamp01(1f - angularDrag), Time.fixedDeltaTime);
            targetRotation = targetRotation * Quaternion.Euler(new Vector3(0, 0, angularVelocity * Time.fixedDeltaTime));
        }
        else
        {
            // Below 0.01 degrees per second the spin snaps to zero, which also stops the easing in
            // Update.
            angularVelocity = 0f;
        }
	}
}
