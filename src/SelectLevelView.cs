/*
 * Builds and runs the scrolling level map: levels are laid out in floors of LevelPos.Length
 * buttons, each floor 2000 units above the last, joined by dotted paths. Start walks
 * GameData.LevelDatas once, summing stars until a floor's total falls short of unlockGrade, which
 * fixes lockFloor, the scroll height and the unlock text, and spawns all buttons and dots
 * inactive. OnScrollMove clamps the scroll, moves the star bar and calls CheckState, which moves
 * levelContext with parallax and toggles only the objects near the visible area. FixedUpdate
 * switches the looping ambience by scroll depth and periodically kicks the lottery wheel, and
 * Update shows the daily gift timer.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class SelectLevelView : View<SelectLevelView>
{
    /// <summary>
    /// Button positions for one floor, repeated on every floor and divided by 1.5 when placed.
    /// </summary>
    static Vector2[] LevelPos = new Vector2[] {
        new Vector2(298f,410f),
        new Vector2(-63f,499f),
        new Vector2(-376f,729f),
        new Vector2(-233f,1073f),
        new Vector2(96f,1246f),
        new Vector2(315f,1578f),
        new Vector2(199f,1930f),
        new Vector2(-88f,2126f),
        new Vector2(-376f,2394f),
        new Vector2(-55f,2702f),
        new Vector2(293f,2886f),
    };

    /// <summary>
    /// Cumulative star total needed at the end of floor i to open floor i + 1; its length bounds
    /// how many floors can be checked.
    /// </summary>
    static int[] unlockGrade = new int[] {
        23,50,86,120,152,182,210,
        236,260,280,300,320,340,
        360,380,400,
    };

    public RectTransform levelContext;
    public RectTransform scrollContext;
    public ScrollRect levelScrollRect;

    public CanvasGroup[] backgrounds;
    public CanvasGroup[] clouds;

    public GameObject unlockInfoGO;
    public GameObject starBarGO;
    public Text unlockInfoText;
    Vector3 starBarP0;

    /// <summary>
    /// Number of floors open to the player; 0 during Start means no shortfall has been found yet.
    /// </summary>
    int lockFloor;
    bool floorLocked;

    /// <summary>
    /// Static, so the scroll offset carries over when the view is created again; Start turns it
    /// into scrollContext's position.
    /// </summary>
    public static float slidePosition = 0f;

    const float dvRatio = 0.35f;//经验值  拖动距离与内容移动距离的比值

    List<LevelButton> levelButtons = new List<LevelButton>();
    List<GameObject> levelPathDots = new List<GameObject>();
    List<GameObject> levelPathDotLines = new List<GameObject>();

    Rect viewRect = Rect.zero;

    float offsetX;
    float offsetY;

    void OnDestroy()
    {
        base.OnDestroy();
    }

    float lastScrollVertical;

    public RotateAnimation lotteryRotate;

    /// <summary>
    /// Starts at 3 so the first lottery kick comes about one second after the view opens, then
    /// every 4 seconds.
    /// </summary>
    float lotteryRotateCD = 3f;

    public Text lotteryTimeText;

    AudioSource bgAS;

    void Awake()
    {
        base.Awake();

        bgAS = gameObject.AddComponent<AudioSource>();
        // A looping source created at runtime; FixedUpdate swaps its clip between the two ambience
        // sounds.
        bgAS.loop = true;
    }

    void Start()
    {
        base.Start();
        starBarP0 = starBarGO.transform.localPosition;

        GameObject pathPlateGO = PrefabManager.New("MenuPlate");
        pathPlateGO.transform.SetParent(transform, false);

        int j = 0;
        int k = 0;
        foreach (var item in GameData.LevelDatas)
        {
            // Stars are summed only until the first locked floor is found; later levels are still
            // laid out.
            if (lockFloor == 0)
            {
                k += item.numStar;

                if ((j + 1) % LevelPos.Length == 0)
                {
                    int i = j / LevelPos.Length;
                    // Example: 11 levels holding 20 stars in total gives i = 0 and 20 < 23, so
                    // lockFloor becomes 1 and the text reports 3 missing.
                    if (k < unlockGrade[i])
                    {
                        lockFloor = i + 1;
                        // The scroll height covers the open floors scaled down by 1 + dvRatio,
                        // plus one screen and a 150-unit margin; e.g. lockFloor 1 with a 1280-high
                        // screen gives (2000 - 1280) / 1.35 + 1280 + 150 ≈ 1963.
                        scrollContext.sizeDelta = new Vector2(0f, ((float)lockFloor * 2000 - ViewRoot.GameResolution.y) / (1f + dvRatio) + ViewRoot.GameResolution.y + 150f);
                        unlockInfoText.text = string.Format("还需要{0}  解锁", unlockGrade[i] - k);
                        floorLocked = true;
                    }
                }
            }

            if (j > 0)
            {
                // Vector from the previous level to this one; at j = 1 it is (-361, 89) / 1.5 ≈
                // (-241, 59), about 248 units long.
                Vector2 hv = LevelPos[(j - 0) % LevelPos.Length] - LevelPos[(j - 1) % LevelPos.Length];
                hv /= 1.5f;
                if (j % LevelPos.Length == 0)
                {
                    // The first level of a floor links back to the last position of the floor
                    // below, which sits 2000 units lower.
                    hv += 2000f * Vector2.up;
                }

                // One dot per 60 units minus two, leaving room around the buttons; 248 units gives
                // 4 - 2 = 2 dots, placed 100 and 160 units back from this level.
                int count = (int)(hv.magnitude / 60f) - 2;
                for (int p = 0; p < count; p++)
                {
                    GameObject clone = PrefabManager.New(@"LevelPathDot");
                    clone.SetActive(false);
                    clone.transform.SetParent(levelContext, false);
                    clone.transform.localPosition = (float)(j / LevelPos.Length * 2000) * Vector2.up + (LevelPos[(j - 0) % LevelPos.Length] / 1.5f) - hv.normalized * (100f + p * 60);
                    levelPathDots.Add(clone);
                }

                // A row of dots is laid only at the boundary of the locked floor, and the unlock
                // hint is placed beside it.
                if (j % LevelPos.Length == 0 && j / LevelPos.Length == lockFloor)
                {
                    GameObject dotLine = new GameObject();
                    dotLine.name = "LevelPathDotLine";
                    dotLine.SetActive(false);
                    dotLine.transform.SetParent(levelContext, false);
                    dotLine.transform.localPosition = (lockFloor * 2000 + 100) * Vector2.up;
                    levelPathDotLines.Add(dotLine);

                    unlockInfoGO.transform.localPosition = dotLine.transform.localPosition + new Vector3(-170f, 50, 0f);

                    for (int p = 0; p < 13; p++)
                    {
                        GameObject clone = PrefabManager.New(@"LevelPathDot");
                        clone.transform.SetParent(dotLine.transform, false);
                        // Thirteen dots at (-6..6) / 13 of the screen width, spaced evenly and
                        // centred on x = 0.
                        clone.transform.localPosition = Vector2.right * (-6 + p) * ViewRoot.GameResolution.x / 13f;
                    }
                    
                }

            }

            LevelButton clone2 = PrefabManager.New(@"LevelButton").GetComponent<LevelButton>();
            clone2.gameObject.SetActive(false);
            clone2.transform.SetParent(levelContext, false);
            // Buttons sit on floor j / LevelPos.Length with 1-based ids, and stay inactive until
            // CheckState finds them in view.
            clone2.transform.localPosition = (float)(j / LevelPos.Length * 2000) * Vector2.up + (LevelPos[j % LevelPos.Length] / 1.5f);
            clone2.id = j + 1;
            levelButtons.Add(clone2);
            j++;
        }

        if (lockFloor == 0)
        {
            // With every checked floor open, lockFloor is the count of full floors and the unlock
            // text is pushed two screen heights below the view.
            lockFloor = GameData.LevelDatas.Count / LevelPos.Length;
            scrollContext.sizeDelta = new Vector2(0f, ((float)lockFloor * 2000 - ViewRoot.GameResolution.y) / (1f + dvRatio) + ViewRoot.GameResolution.y + 150f);

            unlockInfoText.transform.localPosition = Vector2.down * ViewRoot.GameResolution.y * 2f;
        }

        // Runs after lockFloor is final, since the animated row is placed at the top of the last
        // open floor.
        UnlockAnimation();

        scrollContext.localPosition = new Vector3(0f, -slidePosition / (1f + dvRatio) - ViewRoot.GameResolution.y / 2f);

        if (GameData.StarCount < 1)
        {
            HandTip.Create(levelButtons[0].transform.position, 235f, 120f, 3).transform.SetParent(levelContext);
        }

        if (GameData.ShopLocked)
        {
            lotteryRotate.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Spawns a row of 13 dots across the boundary below floor lockFloor and slides it one screen
    /// width left over 2.8 s before destroying it, drawing the row of the newly opened floor away.
    /// </summary>
    void UnlockAnimation()
    {
        GameObject dotLine = new GameObject();
        dotLine.name = "LevelPathDotLine";
        dotLine.transform.SetParent(levelContext, false);
        dotLine.transform.localPosition = (float)((lockFloor - 1) * 2000 + 100) * Vector2.up;

        for (int p = 0; p < 13; p++)
        {
            GameObject clone = PrefabManager.New(@"LevelPathDot");
            clone.transform.SetParent(dotLine.transform, false);
            clone.transform.localPosition = Vector2.right * (-6 + p) * ViewRoot.GameResolution.x / 13f;
        }

        dotLine.transform.DOLocalMoveX(-ViewRoot.GameResolution.x, 2.8f).SetEase(Ease.InOutCubic).OnComplete(delegate {
            Destroy(dotLine);
        });
    }

    void CheckState()
    {
        // Parallax: levelContext moves by dvRatio times the scroll, offset by one screen height,
        // so the map travels slower than the scroll content.
        levelContext.localPosition = Vector2.up * (scrollContext.localPosition.y + ViewRoot.GameResolution.y) * dvRatio;

        // The visible area in scrollContext's space, one screen wide and high, derived from the
        // current scroll offset.
        viewRect = new Rect(-ViewRoot.GameResolution.x / 2f, -scrollContext.localPosition.y - ViewRoot.GameResolution.y, ViewRoot.GameResolution.x, ViewRoot.GameResolution.y);

        offsetX = 0f;
        // Buttons, path dots and dot rows are enabled within 200 units above or below the view and
        // disabled outside it.
        offsetY = 200f;

        for (int i = 0; i < levelButtons.Count; i++)
        {
            LevelButton item = levelButtons[i];
            Vector2 hv = (Vector2)item.transform.localPosition + (Vector2)levelContext.localPosition;
            if (new Rect(viewRect.x - offsetX, viewRect.y - offsetY, viewRect.width + offsetX * 2, viewRect.height + offsetY * 2).Contains(hv))
            {
                // An already active button is skipped so SetActive is not repeated for it.
                if (item.gameObject.activeSelf == true)
                {
                    continue;
                }
                item.gameObject.SetActive(true);

            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }


        foreach (var item in levelPathDots)
        {
            Vector2 hv = (Vector2)item.transform.localPosition + (Vector2)levelContext.localPosition;
            if (new Rect(viewRect.x - offsetX, viewRect.y - offsetY, viewRect.width + offsetX * 2, viewRect.height + offsetY * 2).Contains(hv))
            {
                item.gameObject.SetActive(true);
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }

        foreach (var item in levelPathDotLines)
        {
            Vector2 hv = (Vector2)item.transform.localPosition + (Vector2)levelContext.localPosition;
            if (new Rect(viewRect.x - offsetX, viewRect.y - offsetY, viewRect.width + offsetX * 2, viewRect.height + offsetY * 2).Contains(hv))
            {
                item.gameObject.SetActive(true);
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }

        offsetX = 0f;
        offsetY = 700f;

        foreach (var item in clouds)
        {
            // Clouds are tested 500 units above their own position with a 700-unit margin, without
            // the levelContext offset, and shown or hidden through alpha.
            Vector2 hv = (Vector2)(item.transform.localPosition + Vector3.up * 500f);
            if (new Rect(viewRect.x - offsetX, viewRect.y - offsetY, viewRect.width + offsetX * 2, viewRect.height + offsetY * 2).Contains(hv))
            {
                item.alpha = 1;
            }
            else
            {
                item.alpha = 0;
            }
        }

        offsetX = 0f;
        offsetY = 740f;
        // Backgrounds use a 740-unit margin and, like clouds, switch alpha rather than active
        // state.
        foreach (var item in backgrounds)
        {
            Vector2 hv = (Vector2)item.transform.localPosition;
            if (new Rect(viewRect.x - offsetX, viewRect.y - offsetY, viewRect.width + offsetX * 2, viewRect.height + offsetY * 2).Contains(hv))
            {
                item.alpha = 1;
            }
            else
            {
                item.alpha = 0;
            }
        }
    }

    public void OnScrollMove(Vector2 pos)
    {
        // Lets the scroll overshoot each end by a quarter screen; a 1280-high screen and 1963-high
        // content give k ≈ 0.163, so the range is about -0.163 to 1.163.
        float k = 0.25f * ViewRoot.GameResolution.y / scrollContext.sizeDelta.y;

        pos.y = Mathf.Clamp(pos.y, -k, 1f + k);

        levelScrollRect.verticalNormalizedPosition = pos.y;

        if (floorLocked)
        {
            // Min keeps the offset at or below zero, so the star bar is only ever pushed down from
            // its start position, as the top of the locked content nears.
            starBarGO.transform.localPosition = starBarP0 + Vector3.up * Mathf.Min(
                0,
            (scrollContext.sizeDelta.y + scrollContext.localPosition.y) * (1f + dvRatio) - 180f / 2f);
        }

        CheckState();

        lastScrollVertical = levelScrollRect.verticalNormalizedPosition;
    }

    public override void OnCurrentViewESC()
    {
        ReturnLastView();
    }

    public void Lottery()
    {
        View<LotteryView>.GetInstance();
    }

    void FixedUpdate()
    {
        // C# % keeps the sign, so with scroll values at or below zero each 8 screen heights
        // repeat: 0 to -3.5 screens plays birds and -3.5 to -8 plays space, e.g. -5 gives space
        // and -9 gives -1, birds.
        if (scrollContext.localPosition.y / ViewRoot.GameResolution.y % 8f > -3.5f)
        {
            // The clip is only replaced when it differs, so the looping sound is not restarted
            // every step.
            if (bgAS.clip != SoundManager.Sounds[SoundManager.SoundType.birds])
            {
                bgAS.clip = SoundManager.Sounds[SoundManager.SoundType.birds];
                bgAS.Play();
            }
        }
        else 
        {
            if (bgAS.clip != SoundManager.Sounds[SoundManager.SoundType.space])
            {
                bgAS.clip = SoundManager.Sounds[SoundManager.SoundType.space];
                bgAS.Play();
            }
        }

        lotteryRotateCD += Time.fixedDeltaTime;
        if (lotteryRotateCD > 4f)
        {
            lotteryRotateCD = 0f;
            // A negative velocity that RotateAnimation then decays by its drag.
            lotteryRotate.angularVelocity = -600f;
        }
    }

    void Update()
    {
        base.Update();

        if (GameData.HasDailyGift)
        {
            // While the daily gift is available the countdown text is blank.
            lotteryTimeText.text = null;
        }
        else
        {
            lotteryTimeText.text = GameData.DailyGiftTime;
        }
    }

}
