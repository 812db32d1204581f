/*
 * Button for an endless mode. A negative id maps to an entry in GameData.Infinites, and a locked
 * mode shows a dimmed sprite. A click either explains the star requirement or starts that mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfiniteLevelButton : MonoBehaviour
{
    public Text starText;
    public int id;
    public Image bgImage;
    public CanvasGroup canvasGroup;

    private LevelData levelData;

    void Start()
    {
        // Maps id -1 to entry 0 and -2 to entry 1.
        levelData = GameData.Infinites[-id - 1];
        starText.text = string.Empty + levelData.numStar;
        if (levelData.locked)
        {
            canvasGroup.alpha = 0.7f;
            bgImage.sprite = SpriteManager.Load("hlddd/DDcaitu_0004_图层-31.png");
        }
    }

    public void OnClick()
    {
        if (id < 0)
        {
            if (levelData.locked)
            {
                PromptBox.Create(transform.position, string.Format("在{0}-{1}关中收集{2}颗星星来解锁", levelData.startlevel, levelData.endlevel, levelData.limit), null, "hlddd/未标题-2-恢复的_0006_图层-35.png");
            }
            else
            {
                // The negative id is passed on as the level id, so the game can tell an endless
                // run from a normal level.
                GameControl.LevelID = id;
                ViewTransition.Cover(delegate ()
                {
                    ViewRoot.Main.IntoView(View<GameView>.Info);
                });
            }
        }
    }
}
