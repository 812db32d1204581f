/// <summary>
/// Runs the loading screen. The Start coroutine builds a decorative bead wheel, initialises
/// GameData and preloads every Resources prefab, one frame apart and while ViewRoot.Preread is set,
/// raising targetProgress step by step to 1. Once Preread is cleared and a second has passed,
/// FixedUpdate tweens the bar full, opens StartView, moves the bead wheel into it and destroys this
/// screen.
/// </summary>
public class InitView : UnityEngine.MonoBehaviour
{

	public UnityEngine.Transform content;

	public UnityEngine.UI.Image progressImage;

	public UnityEngine.RectTransform[] leftClouds;

	public UnityEngine.RectTransform[] rightClouds;

	private float targetProgress;

	private float time;

	private const float cloudMoveTime = 0.35f;

	public UnityEngine.GameObject beadPrefab;

	public UnityEngine.RectTransform beadContent;

	private System.Collections.IEnumerator Start()
	{
		ViewRoot.Preread = true;
		SpriteManager.Instance.Init();
		targetProgress = 0.1f;
		yield return 1;
		InitBeadWheel();
		targetProgress = 0.2f;
		yield return 1;
		GameData.Init();
		targetProgress = 0.3f;
		yield return 1;
		UnityEngine.GameObject[] prefabs = UnityEngine.Resources.LoadAll<UnityEngine.GameObject>("");
		for (int i = 0; i < prefabs.Length; i++)
		{
			UnityEngine.GameObject instance = UnityEngine.Object.Instantiate(prefabs[i]);
			instance.transform.SetParent(content, false);
			instance.transform.localPosition = UnityEngine.Vector3.zero;
			// Prefab i of n sets 0.3 + 0.7 * (i+1) / n, so with 7 prefabs the first reaches 0.4
			// and the last 1.0.
			targetProgress = 0.3f + 0.7f * (i + 1) / prefabs.Length;
			yield return 1;
			UnityEngine.Object.Destroy(instance);
		}
		ViewRoot.Preread = false;
	}

	private void Update()
	{
		// Each frame closes 1% of the remaining gap, so the bar never quite reaches the target by
		// itself; the completion tween fills the rest.
		progressImage.fillAmount = UnityEngine.Mathf.Lerp(progressImage.fillAmount, targetProgress, 0.01f);
	}

	private void FixedUpdate()
	{
		time += UnityEngine.Time.fixedDeltaTime;
		if (time > 1f && !ViewRoot.Preread)
		{
			// Disabling stops FixedUpdate, so the completion tween is started only once.
			enabled = false;
			DG.Tweening.TweenSettingsExtensions.OnComplete(DG.Tweening.ShortcutExtensions46.DOFillAmount(progressImage, 1f, 1f), () =>
			{
				ViewRoot.Main.IntoView(View<StartView>.Info);
				beadContent.SetParent(View<StartView>.Current.beadContent, false);
				beadContent.localPosition = UnityEngine.Vector3.zero;
				beadContent.localScale = UnityEngine.Vector3.one;
				beadContent.eulerAngles = new UnityEngine.Vector3(0f, 0f, beadContent.eulerAngles.z - View<StartView>.Current.beadContent.eulerAngles.z);
				UnityEngine.Object.Destroy(gameObject);
				TJGA.SetUserLevel(GameData.StarCount);
			});
		}
	}

	public void InitBeadWheel()
	{
		// Builds layers 2 to 6. The first loop steps x down from 2*layer while y rises from 0,
		// adding the mirrored points (±x, ±y) without doubling a zero coordinate. The second loop
		// adds the rows y = ±layer with x from -layer to layer in steps of 2. For layer 2 this
		// gives (±4,0), (±3,±1), (-2,±2), (0,±2) and (2,±2).
		for (int layer = 2; layer < 7; layer++)
		{
			int x = layer * 2;
			for (int y = 0; y < layer; y++, x--)
			{
				int xCount = x != 0 ? 2 : 1;
				int yCount = y != 0 ? 2 : 1;
				for (int i = 0; i < xCount; i++)
				{
					for (int j = 0; j < yCount; j++)
					{
						AddBead(new Point(i == 0 ? x : -x, j == 0 ? y : -y));
					}
				}
			}
			for (int i = 0; i <= layer; i++)
			{
				AddBead(new Point(i * 2 - layer, layer));
				AddBead(new Point(i * 2 - layer, -layer));
			}
		}
	}

	/// <summary>
	/// An n of 2, 3 or 4 picks a fixed sprite; anything else, including the default 0, picks bubble
	/// 1 to 6 at random, because the int Range excludes 7.
	/// </summary>
	public void AddBead(Point p, int n = 0)
	{
		UnityEngine.GameObject bead = UnityEngine.Object.Instantiate(beadPrefab);
		bead.transform.SetParent(beadContent, false);
		bead.transform.localPosition = BeadWheel.Key2Pos(p.Key);
		UnityEngine.UI.Image image = bead.GetComponent<UnityEngine.UI.Image>();
		switch (n)
		{
			case 2:
				image.sprite = SpriteManager.Load("hlddd/day/bubble_4.png");
				break;
			case 3:
				image.sprite = SpriteManager.Load("hlddd/day/bubble_2.png");
				break;
			case 4:
				image.sprite = SpriteManager.Load("hlddd/day/bubble_1.png");
				break;
			default:
				image.sprite = SpriteManager.Load("hlddd/day/bubble_" + UnityEngine.Random.Range(1, 7) + ".png");
				break;
		}
		bead.SetActive(true);
	}
}
