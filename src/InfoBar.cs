/// <summary>
/// Shows one of three GameData counters (stars, lasers, spins) in a text label, and hides the laser
/// or spin bar while that item is locked. Each instance adds itself to a shared static list on
/// Awake and removes itself on destroy, so RefreshAll can update every bar after a count changes.
/// </summary>
public class InfoBar : UnityEngine.MonoBehaviour
{
	public enum BarType
	{
		star = 0,
		laser = 1,
		spin = 2,
	}

	private static System.Collections.Generic.List<InfoBar> Bars = new System.Collections.Generic.List<InfoBar>();

	public BarType barType;

	public UnityEngine.UI.Text numText;

	private void Awake()
	{
		Bars.Add(this);
	}

	private void OnDestroy()
	{
		Bars.Remove(this);
	}

	private void Start()
	{
		Refresh();
	}

	public void Refresh()
	{
		switch (barType)
		{
			case BarType.star:
				numText.text = GameData.StarCount.ToString();
				break;
			case BarType.laser:
				numText.text = GameData.LaserCount.ToString();
				if (GameData.LaserLocked)
				{
					gameObject.SetActive(false);
				}
				break;
			case BarType.spin:
				numText.text = GameData.SpinCount.ToString();
				if (GameData.SpinLocked)
				{
					gameObject.SetActive(false);
				}
				break;
		}
	}

	public void OnClick()
	{
		switch (barType)
		{
			case BarType.laser:
			case BarType.spin:
				View<ShopView>.GetInstance();
				break;
		}
	}

	public static void RefreshAll()
	{
		foreach (InfoBar bar in Bars)
		{
			bar.Refresh();
		}
	}
}
