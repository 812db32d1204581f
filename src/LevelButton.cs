/// <summary>
/// A level-select button. On Start it reads its LevelData by 1-based id, shows earned stars or a
/// locked look, and spins if the level is low friction. Clicking an unlocked level sets the theme
/// and LevelID, then covers into GameView.
/// </summary>
public class LevelButton : UnityEngine.MonoBehaviour
{
	private LevelData levelData;

	public int id;

	public UnityEngine.UI.Text idText;

	public UnityEngine.UI.Image[] starImage;

	public UnityEngine.UI.Image bgImage;

	public UnityEngine.CanvasGroup canvasGroup;

	private void Awake()
	{
		// Copies created during InitView's prefab preload drop this component, so the button logic
		// does not run for them.
		if (ViewRoot.Preread)
		{
			UnityEngine.Object.Destroy(this);
		}
	}

	private void Start()
	{
		levelData = GameData.LevelDatas[id - 1];
		Refresh();
		if (levelData.lowFriction)
		{
			gameObject.AddComponent<RotateAnimation>().angularVelocity = -10f;
		}
	}

	private void Refresh()
	{
		idText.text = id.ToString();
		if (levelData.numStar > 0)
		{
			foreach (UnityEngine.UI.Image star in starImage)
			{
				star.gameObject.SetActive(true);
			}
			for (int i = 0; i < levelData.numStar; i++)
			{
				starImage[i].sprite = SpriteManager.Load("hlddd/222.png");
			}
		}
		else
		{
			foreach (UnityEngine.UI.Image star in starImage)
			{
				star.gameObject.SetActive(false);
			}
			if (levelData.locked)
			{
				canvasGroup.alpha = 0.7f;
				bgImage.sprite = SpriteManager.Load("hlddd/zhujm.png");
			}
		}
	}

	public void OnClick()
	{
		if (GameData.LevelDatas[id - 1].locked)
		{
			return;
		}
		if (id > 0)
		{
			// The theme follows (id+2) mod 75: above 30 is night. For example, id 29 gives 31
			// (night), id 28 gives 30 (day) and id 73 gives 0 (day).
			if ((id + 2) % 75 > 30)
			{
				GameControl.themeType = GameControl.ThemeType.night;
			}
			else
			{
				GameControl.themeType = GameControl.ThemeType.day;
			}
			GameControl.LevelID = id;
			ViewTransition.Cover(() => ViewRoot.Main.IntoView(View<GameView>.Info), 0f);
		}
		SelectLevelView.slidePosition = transform.localPosition.y;
	}
}
