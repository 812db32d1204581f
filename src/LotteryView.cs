/*
 * Runs the daily prize wheel. With a gift available it shows the wheel; otherwise it shows a
 * countdown from GameData.DailyGiftTime. LuckDraw spins the wheel, and DragLerp checks it each
 * frame, clicking on each 45° sector change and easing the drag toward 0.7 until the wheel nearly
 * stops. GetGift then awards a spin or a laser by the final sector, refreshes every InfoBar and
 * closes the view a second later.
 */
using Shadow.Hourglass;
public class LotteryView : View<LotteryView>
{
	public RotateAnimation luckWheel;

	private int spinScale;

	public UnityEngine.GameObject wheelGO;

	public UnityEngine.GameObject tipGO;

	public UnityEngine.Transform titleGO;

	public UnityEngine.UI.Image bgImage;

	public UnityEngine.UI.Text timeText;

	public UnityEngine.UI.Text timeUnitText;

	private void Start()
	{
		base.Start();
		Refresh();
		StartCoroutine(MoveIn());
		luckWheel.transform.rotation = UnityEngine.Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0, 260));
		// Holds the current 45° sector index, so DragLerp can click when it changes.
		spinScale = (int)(luckWheel.transform.eulerAngles.z / 45f);
	}

	private System.Collections.IEnumerator MoveIn()
	{
		bgImage.color = UnityEngine.Color.clear;
		yield return 1;
		DG.Tweening.ShortcutExtensions46.DOColor(bgImage, new UnityEngine.Color(0f, 0f, 0f, 0.75f), 0.6f);
	}

	private void Refresh()
	{
		base.Refresh();
		if (GameData.HasDailyGift)
		{
			titleGO.localPosition = new UnityEngine.Vector3(0f, 355f, 0f);
			timeText.gameObject.SetActive(false);
			wheelGO.SetActive(true);
			tipGO.SetActive(false);
		}
		else
		{
			titleGO.localPosition = new UnityEngine.Vector3(0f, 413f, 0f);
			// Only the first field that is not "00" is shown; for example, "00:05:30" shows 5 with
			// the minute label.
			string[] parts = GameData.DailyGiftTime.Split(':');
			if (parts[0] != "00")
			{
				timeText.text = parts[0].TrimStart('0');
				timeUnitText.text = "小时";
			}
			else if (parts[1] != "00")
			{
				timeText.text = parts[1].TrimStart('0');
				timeUnitText.text = "分钟";
			}
			else
			{
				timeText.text = parts[2].TrimStart('0');
				timeUnitText.text = "秒";
			}
			wheelGO.SetActive(false);
			tipGO.SetActive(true);
		}
	}

	public void LuckDraw()
	{
		if (luckWheel.angularVelocity == 0f && GameData.HasDailyGift)
		{
			luckWheel.angularVelocity = UnityEngine.Random.Range(-1500, -2500);
			StartCoroutine(DragLerp());
		}
	}

	private System.Collections.IEnumerator DragLerp()
	{
		for (int i = 0; i < 9999; i++)
		{
			yield return 1;
			if (UnityEngine.Mathf.Abs(luckWheel.angularVelocity) < 1f)
			{
				luckWheel.angularVelocity = 0f;
				GetGift();
				break;
			}
			int scale = (int)(luckWheel.transform.eulerAngles.z / 45f);
			if (spinScale != scale)
			{
				spinScale = scale;
				SoundManager.Play(SoundManager.SoundType.click2, 1f);
			}
			luckWheel.angularDrag = UnityEngine.Mathf.Lerp(luckWheel.angularDrag, 0.7f, 0.08f);
		}
	}

	private void GetGift()
	{
		if (GameData.GetDailyGift())
		{
			float angle = luckWheel.transform.eulerAngles.z;
			// The sector is angle/45, truncated. Sectors 2 and 4 (90–135°, 180–225°) add a laser,
			// sectors 0, 1, 3, 5 and 6 add a spin, and sector 7 (315° and up) adds no item.
			switch ((int)UnityEngine.Mathf.Abs(angle / 45f))
			{
				case 0:
				case 1:
				case 3:
				case 5:
				case 6:
					GameData.SpinCount++;
					TJSDK.ShowMessage("超级旋转+1");
					break;
				case 2:
				case 4:
					GameData.LaserCount++;
					TJSDK.ShowMessage("引导线+1");
					break;
			}
			InfoBar.RefreshAll();
			SoundManager.Play(SoundManager.SoundType.compliment, 1f);
		}
		// This runs whether or not GetDailyGift returned true.
		Timer.DelayToDo(this, () =>
		{
			ViewRoot.Main.RemoveCurrentView();
			TJAD.NormalAD();
		}, 1f);
	}

	public void Shop()
	{
		if (GameData.ShopLocked)
		{
			// The prompt shows how many of 33 stars are still needed.
			PromptBox.Create(transform.position + (UnityEngine.Vector3.up * 90f + UnityEngine.Vector3.right * 165f) / ViewRoot.WorldScale, "还需要" + (33 - GameData.StarCount) + "颗星星\n才能解锁", "<color=#FF6767>商店</color>", "hlddd/未标题-2-恢复的_0006_图层-35.png", 1);
		}
		else
		{
			ViewRoot.Main.RemoveCurrentView();
			View<ShopView>.GetInstance();
		}
	}

	public void Close()
	{
		ViewRoot.Main.RemoveCurrentView();
	}

	public override void OnCurrentViewESC()
	{
		ViewRoot.Main.RemoveCurrentView();
	}
}
