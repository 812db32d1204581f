/// <summary>
/// A toggleable pop-up menu plate with shop, share and back actions. Switch flips the open state
/// and Refresh runs the matching coroutine: Open scales the plate in and then pops each button's
/// first child in turn, while Close hides the plate at once. The opening and closing flags make
/// Switch ignore presses until the running coroutine ends.
/// </summary>
public class MenuPlate : UnityEngine.MonoBehaviour
{

	public static MenuPlate Instance;

	public UnityEngine.RectTransform buttonContext;

	public UnityEngine.RectTransform plate;

	public UnityEngine.UI.Image shopButtonImage;

	private bool state;

	private bool opening;

	private bool closing;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		// state starts false, so the first Refresh hides the plate.
		Refresh();
	}

	public void Switch()
	{
		if (!opening && !closing)
		{
			state = !state;
			Refresh();
		}
	}

	public void Shop()
	{
		if (GameData.ShopLocked)
		{
			PromptBox.Create(shopButtonImage.transform.position, "还需要" + (33 - GameData.StarCount) + "颗星星\n才能解锁", "<color=#FF6767>商店</color>", "hlddd/未标题-2-恢复的_0006_图层-35.png", 2);
		}
		else
		{
			View<ShopView>.GetInstance();
		}
	}

	public void Share()
	{
		TJUMSocial.Share(GameData.StarCount + "颗星星到手，敢来挑战吗？", (CallBackInfo)null);
		TJGA.Event("YX_FX");
	}

	public void Refresh()
	{
		if (state)
		{
			StartCoroutine(Open());
		}
		else
		{
			StartCoroutine(Close());
		}
	}

	private System.Collections.IEnumerator Open()
	{
		opening = true;
		plate.gameObject.SetActive(true);
		plate.localScale = UnityEngine.Vector3.zero;
		foreach (UnityEngine.Transform button in buttonContext)
		{
			button.GetChild(0).localScale = UnityEngine.Vector3.zero;
		}
		DG.Tweening.TweenSettingsExtensions.SetEase(DG.Tweening.ShortcutExtensions.DOScale(plate, UnityEngine.Vector3.one, 0.2f), DG.Tweening.Ease.OutBack);
		// Open takes 0.2 s for the plate, 0.05 s per button and another 0.1 s, so with 4 buttons
		// Switch is ignored for 0.5 s.
		yield return new UnityEngine.WaitForSeconds(0.2f);
		foreach (UnityEngine.Transform button in buttonContext)
		{
			DG.Tweening.TweenSettingsExtensions.SetEase(DG.Tweening.ShortcutExtensions.DOScale(button.GetChild(0), UnityEngine.Vector3.one, 0.1f), DG.Tweening.Ease.OutBack);
			yield return new UnityEngine.WaitForSeconds(0.05f);
		}
		yield return new UnityEngine.WaitForSeconds(0.1f);
		opening = false;
	}

	private System.Collections.IEnumerator Close()
	{
		closing = true;
		plate.gameObject.SetActive(false);
		yield return 1;
		closing = false;
	}

	public void ReturnLastView()
	{
		ViewTransition.Cover(() => ViewRoot.Main.ReturnLastView(1), 0f);
	}
}
