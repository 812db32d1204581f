/// <summary>
/// Draws a bouncing aiming guide for a shot direction. Set traces the path with a centre ray and
/// two rays offset one bead radius to each side, reflecting off walls, and loads the segments into
/// laserParts in reverse order. It then casts against beads to end the path at the first one met
/// and sums the visible length into maxLength. Update moves currentLength toward maxLength and
/// shows, hides and sizes the parts to match.
/// </summary>
public class LaserTip : UnityEngine.MonoBehaviour
{

	public static LaserTip Instance;

	/// <summary>
	/// Raycast layer masks: bit 29 is used for walls here and bit 8 for beads below.
	/// </summary>
	private const int WallMask = 1 << 29;

	private const int BeadMask = 1 << 8;

	private float currentLength;

	public float maxLength;

	private float laserWidth = 24;

	public UnityEngine.CanvasGroup canvasGroup;

	/// <summary>
	/// Non-null while the fade-out tween exists, which stops Set from starting a second one.
	/// </summary>
	private DG.Tweening.Tween cgTween;

	private UnityEngine.Vector2 Dir = UnityEngine.Vector2.zero;

	/// <summary>
	/// Parallel lists filled by Set: points[k] and dirs[k] give where segment k starts and which
	/// way it runs, and lengths[k] gives its length in canvas units.
	/// </summary>
	private System.Collections.Generic.List<float> lengths = new System.Collections.Generic.List<float>();

	private System.Collections.Generic.List<UnityEngine.Vector2> points = new System.Collections.Generic.List<UnityEngine.Vector2>();

	private System.Collections.Generic.List<UnityEngine.Vector2> dirs = new System.Collections.Generic.List<UnityEngine.Vector2>();

	public System.Collections.Generic.List<LaserPart> laserParts = new System.Collections.Generic.List<LaserPart>();

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		transform.localPosition = Cannon.Instance.transform.localPosition;
	}

	public void Set(UnityEngine.Vector2 dir)
	{
		float radius = Bead.ShotRadius;
		Dir = dir;
		transform.localPosition = Cannon.Instance.transform.localPosition;
		// Only an aim with y above 10 draws the guide; any other input, including zero, starts a
		// single fade-out.
		if (dir != UnityEngine.Vector2.zero && Dir.y > 10f)
		{
			if (cgTween != null)
			{
				DG.Tweening.TweenExtensions.Kill(cgTween, false);
				cgTween = null;
			}
			canvasGroup.alpha = 1f;
			lengths.Clear();
			points.Clear();
			dirs.Clear();
			UnityEngine.Vector2 origin = transform.position;
			for (int i = 0; i < laserParts.Count; i++)
			{
				points.Add(origin);
				dirs.Add(dir);
				// Perpendicular offsets of one bead radius, converted to world units by dividing
				// by WorldScale, so the side rays follow the bead's edges.
				UnityEngine.Vector2 leftOffset = UnityEngine.Quaternion.Euler(0f, 0f, 90f) * (UnityEngine.Vector3)dir.normalized * radius / ViewRoot.WorldScale;
				UnityEngine.Vector2 rightOffset = UnityEngine.Quaternion.Euler(0f, 0f, -90f) * (UnityEngine.Vector3)dir.normalized * radius / ViewRoot.WorldScale;
				UnityEngine.Vector2 correction = UnityEngine.Vector2.zero;
				UnityEngine.Vector2 leftStart = origin + leftOffset;
				UnityEngine.Vector2 rightStart = origin + rightOffset;
				UnityEngine.RaycastHit2D hit = UnityEngine.Physics2D.Raycast(origin, dir, 100f, WallMask);
				UnityEngine.RaycastHit2D leftHit = UnityEngine.Physics2D.Raycast(leftStart, dir + leftOffset, 100f, WallMask);
				UnityEngine.RaycastHit2D rightHit = UnityEngine.Physics2D.Raycast(rightStart, dir + rightOffset, 100f, WallMask);
				bool anyHit = false;
				float centerDistance = 999f;
				float leftDistance = 999f;
				float rightDistance = 999f;
				if (hit)
				{
					anyHit = true;
					centerDistance = UnityEngine.Vector2.Distance(hit.point, origin);
				}
				if (leftHit)
				{
					anyHit = true;
					leftDistance = UnityEngine.Vector2.Distance(leftHit.point, leftStart);
				}
				if (rightHit)
				{
					anyHit = true;
					rightDistance = UnityEngine.Vector2.Distance(rightHit.point, rightStart);
				}
				// The nearest hit wins and ties keep the centre ray. For a side hit, the opposite
				// offset is added, which moves the bounce point back onto the bead's centre line.
				if (leftDistance < centerDistance && leftDistance < rightDistance)
				{
					hit = leftHit;
					correction = rightOffset;
				}
				else if (rightDistance < centerDistance && rightDistance < leftDistance)
				{
					hit = rightHit;
					correction = leftOffset;
				}
				if (!anyHit)
				{
					break;
				}
				UnityEngine.Vector2 previous = origin;
				origin = hit.point + correction;
				UnityEngine.Vector2 normal = C2N(hit.collider);
				float angle = UnityEngine.Vector2.Angle(dir, normal);
				float cos = UnityEngine.Mathf.Cos(angle * UnityEngine.Mathf.Deg2Rad);
				float tan = UnityEngine.Mathf.Tan(angle * UnityEngine.Mathf.Deg2Rad);
				// Backs the bounce point off along the incoming direction by radius/cos -
				// radius*tan of the angle to the wall normal; head-on (angle 0) this is exactly
				// one radius.
				origin -= dir.normalized * (radius / cos - radius * tan) / ViewRoot.WorldScale;
				// The normal comes from the wall's name via C2N; a zero normal leaves the
				// direction unchanged.
				dir = UnityEngine.Vector2.Reflect(dir, normal);
				lengths.Add(UnityEngine.Vector2.Distance(origin, previous) * ViewRoot.WorldScale);
			}
			// Segments are stored in reverse: index 0 draws the path's last piece and the last
			// part draws the first bounce; a path that ended early fills only the last parts.
			for (int i = laserParts.Count - lengths.Count; i < laserParts.Count; i++)
			{
				// With 5 parts and 3 segments, parts 2, 3 and 4 take segments 2, 1 and 0.
				int source = laserParts.Count - 1 - i;
				laserParts[i].maxLength = lengths[source];
				laserParts[i].transform.position = points[source];
				// Signed angle from +x: VectorAngle negates it for downward directions, so the
				// part's z rotation points along the segment.
				float partAngle = VectorAngle(dirs[source], UnityEngine.Vector2.right);
				laserParts[i].transform.rotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0f, 0f, partAngle));
			}
			int visibleCount = 4;
			bool hitBead = false;
			// Re-casts the three rays from each segment start against beads. The first segment
			// with any hit becomes the last visible one, and the tip takes the nearest hit
			// distance in canvas units.
			for (int i = 0; i < points.Count; i++)
			{
				origin = points[i];
				dir = dirs[i];
				UnityEngine.Vector2 leftOffset = UnityEngine.Quaternion.Euler(0f, 0f, 90f) * (UnityEngine.Vector3)dir.normalized * radius / ViewRoot.WorldScale;
				UnityEngine.Vector2 rightOffset = UnityEngine.Quaternion.Euler(0f, 0f, -90f) * (UnityEngine.Vector3)dir.normalized * radius / ViewRoot.WorldScale;
				UnityEngine.Vector2 leftStart = origin + leftOffset;
				UnityEngine.Vector2 rightStart = origin + rightOffset;
				UnityEngine.RaycastHit2D hit = UnityEngine.Physics2D.Raycast(origin, dir, 100f, BeadMask);
				UnityEngine.RaycastHit2D leftHit = UnityEngine.Physics2D.Raycast(leftStart, dir + leftOffset, 100f, BeadMask);
				UnityEngine.RaycastHit2D rightHit = UnityEngine.Physics2D.Raycast(rightStart, dir + rightOffset, 100f, BeadMask);
				bool anyHit = false;
				float centerDistance = 999f;
				float leftDistance = 999f;
				float rightDistance = 999f;
				float hitDistance;
				if (hit)
				{
					anyHit = true;
					centerDistance = UnityEngine.Vector2.Distance(hit.point, origin);
				}
				if (leftHit)
				{
					anyHit = true;
					leftDistance = UnityEngine.Vector2.Distance(leftHit.point, leftStart);
				}
				if (rightHit)
				{
					anyHit = true;
					rightDistance = UnityEngine.Vector2.Distance(rightHit.point, rightStart);
				}
				if (leftDistance < centerDistance && leftDistance < rightDistance)
				{
					hitDistance = leftDistance;
				}
				else if (rightDistance < centerDistance && rightDistance < leftDistance)
				{
					hitDistance = rightDistance;
				}
				else
				{
					hitDistance = centerDistance;
				}
				if (anyHit)
				{
					laserParts[0].maxLength = hitDistance * ViewRoot.WorldScale;
					visibleCount = i + 1;
					hitBead = true;
					break;
				}
			}
			if (!hitBead)
			{
				// With no bead in the way, the tip is capped at half the screen width.
				laserParts[0].maxLength = UnityEngine.Mathf.Min(ViewRoot.GameResolution.x / 2f, laserParts[0].maxLength);
			}
			// Sums the whole segments before the hit one, plus the tip minus 1.5 radii. For
			// example, visibleCount 2 with 5 parts adds part 4, which holds the first segment.
			maxLength = 0f;
			for (int i = 1; i < visibleCount; i++)
			{
				maxLength += laserParts[laserParts.Count - visibleCount + i].maxLength;
			}
			maxLength += laserParts[0].maxLength - radius * 1.5f;
		}
		else if (cgTween == null)
		{
			currentLength = 0f;
			cgTween = DG.Tweening.ShortcutExtensions46.DOFade(canvasGroup, 0f, 0.9f);
		}
	}

	private void Update()
	{
		if (Dir == UnityEngine.Vector2.zero)
		{
			return;
		}
		// Steps by 7.5% of the screen width per frame, clamped so it lands exactly on maxLength.
		float step = ViewRoot.GameResolution.x * 0.075f;
		if (currentLength > maxLength)
		{
			currentLength = UnityEngine.Mathf.Max(currentLength - step, maxLength);
		}
		else if (currentLength < maxLength)
		{
			currentLength = UnityEngine.Mathf.Min(currentLength + step, maxLength);
		}
		float remaining = currentLength;
		int shownCount = 0;
		// Counts the segments currentLength reaches, starting from the first segment. For example,
		// lengths 300 then 200 with currentLength 400 give shownCount 2 and remaining -100, the
		// part of the second segment not yet drawn.
		for (int i = 0; i < laserParts.Count; i++)
		{
			shownCount++;
			float partLength = laserParts[laserParts.Count - 1 - i].maxLength;
			if (remaining < partLength)
			{
				remaining -= partLength;
				break;
			}
			remaining -= partLength;
		}
		if (shownCount > 0)
		{
			// Parts of unreached segments are hidden, and so is the last reached one, whose place
			// the tip takes; earlier reached ones show at full length.
			for (int i = 1; i < laserParts.Count - shownCount + 1; i++)
			{
				laserParts[i].partCG.alpha = 0f;
			}
			for (int i = laserParts.Count - shownCount + 1; i < laserParts.Count; i++)
			{
				laserParts[i].partCG.alpha = 1f;
				laserParts[i].partImage.sizeDelta = new UnityEngine.Vector2(laserParts[i].maxLength, laserWidth);
			}
			// The tip copies the pose of the last reached segment's part and draws it shortened:
			// 200 + (-100) = 100 in the example above.
			int lastIndex = laserParts.Count - shownCount;
			laserParts[0].transform.position = laserParts[lastIndex].transform.position;
			laserParts[0].transform.rotation = laserParts[lastIndex].transform.rotation;
			laserParts[0].partImage.sizeDelta = new UnityEngine.Vector2(laserParts[lastIndex].maxLength + remaining, laserWidth);
		}
	}

	/// <summary>
	/// Maps a wall collider to an axis normal by its GameObject name; null or any other name gives
	/// zero.
	/// </summary>
	private UnityEngine.Vector2 C2N(UnityEngine.Collider2D c2d)
	{
		UnityEngine.Vector2 normal = UnityEngine.Vector2.zero;
		if (c2d != null)
		{
			switch (c2d.gameObject.name)
			{
				case "top":
					normal = UnityEngine.Vector2.up;
					break;
				case "bottom":
					normal = UnityEngine.Vector2.down;
					break;
				case "left":
					normal = UnityEngine.Vector2.left;
					break;
				case "right":
					normal = UnityEngine.Vector2.right;
					break;
			}
		}
		return normal;
	}

	private float VectorAngle(UnityEngine.Vector2 from, UnityEngine.Vector2 to)
	{
		if (from == UnityEngine.Vector2.one || to == UnityEngine.Vector2.one)
		{
			return 0f;
		}
		float angle = UnityEngine.Vector2.Angle(from, to);
		return UnityEngine.Vector3.Cross(from, to).z > 0f ? -angle : angle;
	}
}
