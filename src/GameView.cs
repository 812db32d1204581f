/*
 * Main in-game view. On start it creates the game controller and menu plate as children, prepares
 * the level-complete sound, shows tutorial hints on levels 1 and 2, and applies the day or night
 * background. Settlement grants bonus items, fills in the result panel and runs a timed reveal.
 * Other methods drive the progress bar, the laser overlay and the endless-mode star.
 */
using Shadow.Hourglass;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameView : View<GameView>
{
    public GameObject settlementGO;
    public Image settlementBG;

    public Image progressImage;
    public Image lightImage;
    public Image laserModeImage;
    public Image gameBGImage;

    public GameObject settlementTitle;
    public GameObject settlementScores;
    public GameObject settlementIcons;
    public GameObject settlementFoeward;
    public GameObject settlementShare;
    public GameObject settlementPlate;
    public CanvasGroup laserModeCG;

    public Text settlementTitleText;
    public Text settlementProgressText;
    public Text settlementScoreText;
    public Text settlementHighScoreText;
    public Text settlementAddStarText;
    public Text settlementAddSpinText;
    public Text settlementAddLaserText;
    public RotateAnimation settlementStarRotate;

    public CloudAnimation cloudAnimation;

    public InfinityStar infinityStar;
    public RectTransform[] starPos;

    AudioSource AS;

    Vector3 infinityStarPos;

    void Start()
    {
        base.Start();

        // The controller is placed at sibling index 1 so it draws just above the first child; the
        // menu plate is added last.
        var go = PrefabManager.New("GameControl");
        go.transform.SetParent(transform, false);
        go.transform.SetSiblingIndex(1);
        go = PrefabManager.New("MenuPlate");
        go.transform.SetParent(transform, false);

        AS = gameObject.AddComponent<AudioSource>();
        AS.clip = SoundManager.Sounds[SoundManager.SoundType.levelcompleted2];
        AS.volume = 0.7f;

        if (!GameControl.Instance.isInfinity)
        {
            if (GameControl.LevelID == 1)
            {
                // The postfix increment means only the first entry, when the count is still 0,
                // waits for the teaching view to finish. Later entries show the hand after 1.8 s.
                if (GameData.LevelEnterCount++ < 1) {
                    View<TeachingInfoView>.GetInstance().endToDo = () =>
                    {
                        // The offset of 40 units down and right is divided by WorldScale so the
                        // hint lands at the same screen offset whatever the world scale.
                        HandTip.Create(GameControl.Instance.transform.position + (Vector3.down * 40 + Vector3.right * 40) / ViewRoot.WorldScale);
                    };
                } else {
                    Timer.DelayToDo(this, () =>
                    {
                        HandTip.Create(GameControl.Instance.transform.position + (Vector3.down * 40 + Vector3.right * 40) / ViewRoot.WorldScale);
                    }, 1.8f);
                }
            }
            else if (GameControl.LevelID == 2)
            {
                Timer.DelayToDo(this, () =>
                {
                    PromptBox.Create(GameControl.Instance.transform.position + (Vector3.up * 240 + Vector3.right * 165) / ViewRoot.WorldScale, "凑齐三个相同的球\n可以消除");
                }, 1.6f);
            }
        }

        switch (GameControl.themeType)
        {
            case GameControl.ThemeType.day:
                gameBGImage.sprite = SpriteManager.Load("hlddd/day/gameBG.png");
                cloudAnimation.gameObject.SetActive(true);
                break;
            case GameControl.ThemeType.night:
                gameBGImage.sprite = SpriteManager.Load("hlddd/night/gameBG.png");
                cloudAnimation.gameObject.SetActive(false);
                break;

            default:
                break;
        }

        // Saved here so SetInfinityStar can return the star to its starting spot after DoMove has
        // flown it away.
        infinityStarPos = infinityStar.transform.position;
    }

    public override void OnCurrentViewESC()
    {
        ViewTransition.Cover(delegate()
        {
            ViewRoot.Main.ReturnTo(View<SelectLevelView>.Info);
        });
    }

    public void OpenLaserMode()
    {
        // Moving the overlay to the last sibling draws it over everything else; closing it only
        // fades it out and leaves its order unchanged.
        laserModeCG.transform.SetAsLastSibling();
        laserModeCG.alpha = 1;
    }

    public void CloseLaserMode()
    {
        laserModeCG.alpha = 0;
    }

    public void Settlement(int addStar)
    {
        settlementAddStarText.text = "+" + addStar;

        // A bonus is given only when this run added stars and the level now has 3.
        if (addStar > 0 && GameControl.Instance.selectLevel.numStar == 3)
        {
            if (GameData.LaserLocked == false && GameData.SpinLocked == false)
            {
                // UnityEngine.Random.Range with ints excludes its upper bound, so this gives 0 or
                // 1: an even split between spin and laser.
                if (Random.Range(0, 2) > 0)
                {
                    GameData.SpinCount++;
                    settlementAddSpinText.text = "+1";
                    settlementAddLaserText.text = "+0";
                }
                else
                {
                    GameData.LaserCount++;
                    settlementAddSpinText.text = "+0";
                    settlementAddLaserText.text = "+1";
                }
            }
            else if (GameData.LaserLocked == false)
            {
                GameData.LaserCount++;
                settlementAddSpinText.text = "+0";
                settlementAddLaserText.text = "+1";
            }
            else if (GameData.SpinLocked == false)
            {
                GameData.SpinCount++;
                settlementAddSpinText.text = "+1";
                settlementAddLaserText.text = "+0";
            }
            else
            {
                settlementAddSpinText.text = "+0";
                settlementAddLaserText.text = "+0";
            }
        }
        else
        {
            settlementAddSpinText.text = "+0";
            settlementAddLaserText.text = "+0";
        }

        settlementGO.SetActive(true);
        settlementGO.transform.SetAsLastSibling();
        // The texts are filled before the animation starts, which hides these elements and reveals
        // them later.
        settlementTitleText.text = string.Format("通过第{0}关了！", GameControl.LevelID);
        settlementScoreText.text = GameControl.Instance.score.ToString();
        settlementHighScoreText.text = GameControl.Instance.selectLevel.highScore.ToString();
        settlementProgressText.text = GameControl.Instance.progress + "％";
        StartCoroutine(SettlementAnimation());
        if (SoundManager.SoundState)
        {
            AS.Play();
        }
    }

    IEnumerator SettlementAnimation()
    {
        // The resting positions are saved first, because the elements are then pushed one screen
        // height down and tweened back to these points.
        Vector3 settlementFoewardPos = settlementFoeward.transform.localPosition;
        Vector3 settlementSharePos = settlementShare.transform.localPosition;
        Vector3 settlementPlatePos = settlementPlate.transform.localPosition;

        settlementTitle.transform.localScale = Vector3.zero;
        settlementScores.transform.localScale = Vector3.zero;
        settlementIcons.transform.localScale = Vector3.zero;
        settlementFoeward.transform.localPosition = Vector3.down * ViewRoot.GameResolution.y;
        settlementShare.transform.localPosition = Vector3.down * ViewRoot.GameResolution.y;
        settlementPlate.transform.localPosition = Vector3.down * ViewRoot.GameResolution.y;
        lightImage.color = new Color(1f, 1f, 1f, 0f);
        settlementBG.color = Color.clear;

        lightImage.gameObject.GetComponent<RotateAnimation>().angularVelocity = -20;

        // The 3.5 s pause leaves time for the in-game finish. The star targets are then moved
        // under the panel, keeping their world position, so they render with it.
        yield return new WaitForSeconds(3.5f);
        GameControl.Instance.starTargets.SetParent(settlementGO.transform, true);
        
        settlementBG.DOColor(new Color(0, 0, 0, 0.5f), 1.5f);
        lightImage.DOColor(Color.white, 1.5f);
        settlementTitle.transform.DOScale(Vector3.one, 0.3f);
        // The reveal steps come 0.3 s apart, so the last tween starts about 5 s after the
        // coroutine begins.
        yield return new WaitForSeconds(0.3f);
        settlementPlate.transform.DOLocalMove(settlementPlatePos, 0.3f);
        yield return new WaitForSeconds(0.3f);
        settlementScores.transform.DOScale(Vector3.one, 0.3f);
        yield return new WaitForSeconds(0.3f);
        settlementIcons.transform.DOScale(Vector3.one, 0.3f);
        yield return new WaitForSeconds(0.3f);
        settlementFoeward.transform.DOLocalMove(settlementFoewardPos, 0.3f);
        yield return new WaitForSeconds(0.3f);
        settlementShare.transform.DOLocalMove(settlementSharePos, 0.3f);
    }

    public void NextLevel()
    {
        ViewTransition.Cover(delegate()
        {
            ViewRoot.Main.ReturnTo(View<SelectLevelView>.Info);
        });
    }

    public void SetProgress(int p)
    {
        // Killing the running tween first keeps an older fill from fighting the new one. For
        // example, p = 75 fills to 0.75 over 0.5 s.
        progressImage.DOKill();
        progressImage.DOFillAmount(((float)p) / 100, 0.5f);
    }

    public void SetInfinityStar()
    {
        // Resets position, scale and visibility so the star can show again after an earlier
        // flight. It displays the star count the next level would give.
        infinityStar.transform.DOKill();
        infinityStar.transform.position = infinityStarPos;
        infinityStar.transform.localScale = Vector3.zero;
        infinityStar.gameObject.SetActive(true);
        infinityStar.SetNum(GameControl.Instance.selectLevel.numStar + 1);
        infinityStar.transform.DOScale(Vector3.one * 0.4f, 0.9f).SetEase(Ease.OutElastic);
    }
}
