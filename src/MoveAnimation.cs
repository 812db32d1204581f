/// <summary>
/// Drifts the object with a velocity that decays by moveDrag per second and snaps to rest below
/// 0.1, and destroys it once lifeTime seconds have run out.
/// </summary>
public class MoveAnimation : UnityEngine.MonoBehaviour
{

	public UnityEngine.Vector2 moveVelocity;

	public float moveDrag;

	public float lifeTime;

	private void FixedUpdate()
	{
		if (moveVelocity.magnitude > 0.1f)
		{
			moveVelocity *= 1f - moveDrag * UnityEngine.Time.fixedDeltaTime;
			transform.localPosition += (UnityEngine.Vector3)(moveVelocity * UnityEngine.Time.fixedDeltaTime);
		}
		else
		{
			moveVelocity = UnityEngine.Vector2.zero;
		}
		lifeTime -= UnityEngine.Time.fixedDeltaTime;
		if (lifeTime < 0f)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}
}
