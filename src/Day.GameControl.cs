/*
 * Runs one level of a wheel-and-cannon bubble game. Awake chooses the level data (a negative
 * LevelID means infinite mode) and fills its colour list, Start lays out the wheel and plays an
 * intro spin, pointer input aims and fires the Cannon, and FixedUpdate ends the game when a danger
 * bead reaches a wall. CheckState runs after the first load, after each clear and after each spin
 * to update progress, stars, cannon colours and the outer wheel. The flags gameOver, spinning and
 * beadFilling gate most actions, and gameOverType decides what OnDestroy reports and whether an ad
 * plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;
using DG.Tweening;
using UnityEngine.UI;
using Shadow.Hourglass;
using System;

public class GameControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Assigned in Awake, and other components reach the controller through it.
    /// </summary>
    public static GameControl Instance;

    #region 关卡数据
    public enum GameOverType
    {
        none,
        wall,
        skull,
        success
    }
    /// <summary>
    /// One-based level index. A negative value marks infinite mode: Awake flips it positive and
    /// indexes GameData.Infinites, so -3 gives Infinites[2]. CheckState negates it again before
    /// recreating the controller.
    /// </summary>
    public static int LevelID = 1;
    public LevelData selectLevel;
    /// <summary>
    /// True only while no shot is in flight, no clear is running and the cannon reports ready.
    /// </summary>
    public bool shotReady { get { return (!isShot) && (!isClear) && (Cannon.Instance.ready); } }
    public bool laserMode;
    public int progress;
    private int totalBead;
    public int score;
    public RectTransform FlyPathContent;
    public Transform starTargets;
    public enum ThemeType { day, night }
    public static ThemeType themeType;
    public bool isShot;
    public bool isClear;
    public bool isInfinity;
    public float wallCollisionRadius;
    public Transform leftWall;
    public Transform rightWall;
    public Transform topWall;
    public Transform BottomWall;
    /// <summary>
    /// Set in Awake to the area inside the walls, inset by half of bead radius plus wall width on
    /// every side.
    /// </summary>
    public Rect unCollisionRect;
    public int adReviveCount;
    public const float wallWidth = 1f;
    /// <summary>
    /// Static, so they survive the controller being recreated. They count only levels above 5 and
    /// set how often ads play in OnDestroy.
    /// </summary>
    private static int SuccessCount = 0;
    private static int FailCount = 0;
    #endregion

    /// <summary>
    /// Seconds for the skull effect to scale, rotate and fade, and also its lifetime.
    /// </summary>
    private float skullTime = 4f;
    public bool gameOver;
    public GameOverType gameOverType;
    private bool beadFilling;
    private AudioSource laserAS;

    private void OnDestroy()
    {
        if (ViewRoot.Preread)
        {
            Destroy(this);
            return;
        }
        if (!isInfinity)
        {
            // Snapshots let the check below fire only when this destroy raised a counter. Example:
            // SuccessCount 2 becomes 3 on a level-8 win, so 3 % 3 == 0 and NormalAD plays.
            // Failures trigger on every sixth.
            var s = SuccessCount;
            var f = FailCount;
            switch (gameOverType)
            {
                // gameOverType is still none when the controller is destroyed before any win or
                // loss.
                case GameOverType.none:
                    TJGA.FailLevel("level_" + LevelID, "秒退");
                    break;
                case GameOverType.wall:
                    if (LevelID > 5)
                    {
                        FailCount++;
                    }
                    TJGA.FailLevel("level_" + LevelID, "撞墙");
                    break;
                case GameOverType.skull:
                    if (LevelID > 5)
                    {
                        FailCount++;
                    }
                    TJGA.FailLevel("level_" + LevelID, "撞鬼");
                    break;
                case GameOverType.success:
                    if (LevelID > 5)
                    {
                        SuccessCount++;
                    }
                    TJGA.FinishLevel("level_" + LevelID);
                    break;
            }
            if ((s != SuccessCount && SuccessCount % 3 == 0) || (f != FailCount && FailCount % 6 == 0))
            {
                TJAD.NormalAD();
            }
        }
    }

    private void Awake()
    {
        if (ViewRoot.Preread)
        {
            Destroy(this);
            return;
        }
        Instance = this;
        // Example: walls at x -400 and 400 with radius plus wall width 40 give x = -380 and width
        // = 760, so wallCollisionRadius is 380.
        unCollisionRect = new Rect(
            leftWall.localPosition.x + (Bead.CollisionRadius + wallWidth) / 2,
            BottomWall.localPosition.y + (Bead.CollisionRadius + wallWidth) / 2,
            rightWall.localPosition.x - leftWall.localPosition.x - Bead.CollisionRadius - wallWidth,
            topWall.localPosition.y - BottomWall.localPosition.y - Bead.CollisionRadius - wallWidth);
        // Horizontal reach limit that FixedUpdate compares bead distance against.
        wallCollisionRadius = unCollisionRect.width / 2;
        if (LevelID < 0)
        {
            isInfinity = true;
            LevelID = -LevelID;
            selectLevel = GameData.Infinites[LevelID - 1];
        }
        else
        {
            selectLevel = GameData.LevelDatas[LevelID - 1];
        }
        // Starting bubble types are added first so they count toward numColours below.
        foreach (var t in selectLevel.startingNewBubbles)
        {
            if (!selectLevel.typeList.Contains((Bead.BeadType)t))
            {
                selectLevel.typeList.Add((Bead.BeadType)t);
            }
        }
        // Pads typeList with types 1 to 13 in order until it holds numColours entries. Example:
        // numColours 4 and typeList {2} adds 1, 3, 4. This changes the shared LevelData, so the
        // list persists across replays.
        for (int i = 1; i < 14; i++)
        {
            if (selectLevel.typeList.Count < selectLevel.numColours)
            {
                if (!selectLevel.typeList.Contains((Bead.BeadType)i))
                {
                    selectLevel.typeList.Add((Bead.BeadType)i);
                }
            }
            else
            {
                break;
            }
        }

        AnotherBeadWheel.Instance.Reset();

        if(!isInfinity)
        {
            TJGA.StartLevel("level_" + LevelID);
        }
    }

    #region 生成关卡
    private void Start()
    {
        // A fixed layout places one bead per key. Otherwise random layers are loaded. totalBead is
        // the starting count and the denominator for progress.
        if (selectLevel.layout.Count > 0)
        {
            totalBead = selectLevel.layout.Count;
            foreach (var pair in selectLevel.layout)
            {
                BeadWheel.Instance.AddBead(new Point(pair.Key), (Bead.BeadType)pair.Value);
            }
        }
        else
        {
            BeadWheel.Instance.RandomLoad(selectLevel.numLayers);
            totalBead = BeadWheel.Instance.beads.Count;
        }

        Cannon.Instance.Init(selectLevel);
        // Run once the cannon is loaded so progress, stars and cannon colours match the first
        // board.
        CheckState();

        // The wheel starts at zero scale and startSpin grows it.
        BeadWheel.Instance.transform.localScale = Vector3.zero;
        StartCoroutine(startSpin());
        if (isInfinity)
        {
            Mtest.Instance.Star[0].SetNum(selectLevel.numStar);
        }
        else
        {
            Mtest.Instance.Star[0].SetNum(-1);
        }
    }
    #endregion

    #region 开局旋转
    public bool spinning;
    /// <summary>
    /// After 0.2 s the wheel scales to full over 1.6 s while spinning at -1220 with drag 0.7.
    /// Collision stays off during growth, and the tween's completion re-enables it and clears
    /// spinning, so FixedUpdate and pointer input stay idle until then.
    /// </summary>
    IEnumerator startSpin()
    {
        spinning = true;
        yield return new WaitForSeconds(0.2f);
        if (isInfinity)
        {
            View<GameView>.Current.SetInfinityStar();
        }
        BeadWheel.Instance.transform.DOScale(Vector3.one, 1.6f).SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                spinning = false;
                BeadWheel.Instance.Collision = true;
            });
        BeadWheel.Instance.rotateAnimation.angularDrag = 0.7f;
        BeadWheel.Instance.rotateAnimation.angularVelocity = -1220;
        BeadWheel.Instance.Collision = false;
    }
    #endregion

    #region 鼠标/手指操作
    bool onPointer;
    /// <summary>
    /// While the pointer is held and a shot is ready, maps the mouse to game coordinates (screen
    /// centre becomes (0,0), scaled by GameResolution). It feeds the vector from the cannon to the
    /// laser or arrow tip.
    /// </summary>
    private void Update()
    {
        if (onPointer)
        {
            if (Input.GetMouseButton(0))
            {
                if (shotReady)
                {
                    if (!gameOver)
                    {
                        Vector2 local = new Vector2((Input.mousePosition.x / Screen.width - 0.5f) * ViewRoot.GameResolution.x, (Input.mousePosition.y / Screen.height - 0.5f) * ViewRoot.GameResolution.y);
                        Vector2 direct = local - (Vector2)Cannon.Instance.transform.localPosition;
                        if (laserMode)
                        {
                            LaserTip.Instance.Set(direct);
                        }
                        else
                        {
                            ArrowTip.Instance.Set(direct);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each danger bead, measures reach against two limits. For beads above the wheel centre it
    /// uses vertical reach (distance plus half radius, times the cosine from up) over the room left
    /// to the top. It also uses horizontal reach toward the nearer side wall over
    /// wallCollisionRadius. The larger value, clamped to 0–1, becomes dangerRatio. Example: pos
    /// (370,0) with radius 20 gives 380/380 = 1, so the game ends.
    /// </summary>
    private void FixedUpdate()
    {
        if (spinning)
        {
            return;
        }
        if (gameOver)
        {
            return;
        }
        foreach (var b in BeadWheel.Instance.dangerBeads)
        {
            Vector3 pos = (Vector3)b.trulyPos;
            float angle = 0f;
            float ratio = 0f;
            Vector2 axis = Vector2.up;
            // Beads at or below the centre get only the side-wall check.
            if (pos.y > 0)
            {
                angle = Vector2.Angle(axis, (Vector2)pos) * Mathf.Deg2Rad;
                ratio = Mathf.Clamp01(Mathf.Cos(angle) * (pos.magnitude + Bead.CollisionRadius / 2) / (unCollisionRect.height / 2 - BeadWheel.Instance.transform.localPosition.y + Bead.CollisionRadius / 2));
            }
            if (pos.x < 0)
            {
                axis = Vector2.left;
            }
            else
            {
                axis = Vector2.right;
            }
            angle = Vector2.Angle(axis, (Vector2)pos) * Mathf.Deg2Rad;
            ratio = Mathf.Max(ratio, Mathf.Clamp01(Mathf.Cos(angle) * (pos.magnitude + Bead.CollisionRadius / 2) / wallCollisionRadius));
            b.dangerRatio = ratio;
            if (ratio >= 1f)
            {
                CollideGameOver(b, pos);
                // Only the first bead to reach 1 triggers. gameOver is now set, so later frames
                // return early.
                break;
            }
        }
    }

    /// <summary>
    /// Returns false unless a shot is ready, no punishment fill is running and no spin is active,
    /// so ToRevive can tell whether it ran. The wheel spins freely at -1000. At 0.5 s, beads beyond
    /// layer 8 drop off. At 1 s drag returns. At 2 s spinning clears and CheckState runs.
    /// </summary>
    public bool DoSpin()
    {
        if (!shotReady)
        {
            return false;
        }
        if (beadFilling)
        {
            return false;
        }
        if (spinning)
        {
            return false;
        }
        spinning = true;
        var se = SpinEffect.Create();
        se.transform.SetParent(transform, false);
        se.transform.localPosition = BeadWheel.Instance.transform.localPosition;
        BeadWheel.Instance.rotateAnimation.angularDrag = 0;
        BeadWheel.Instance.rotateAnimation.angularVelocity = -1000;
        Timer.DelayToDo(this, () =>
        {
            // Collected first, because removing while enumerating beads.Values would change the
            // dictionary mid-loop.
            List<Bead> needs = new List<Bead>();
            foreach (var b in BeadWheel.Instance.beads.Values)
            {
                if (b.point.Layer > 8)
                {
                    needs.Add(b);
                }
            }
            foreach (var b in needs)
            {
                BeadWheel.Instance.RemoveBead(b);
                b.DropOut();
            }
        }, 0.5f);
        Timer.DelayToDo(this, () =>
        {
            BeadWheel.Instance.rotateAnimation.angularDrag = 0.5f;
        }, 1);
        Timer.DelayToDo(this, () =>
        {
            se.Remove();
            spinning = false;
            CheckState();
        }, 2);
        SoundManager.Play(SoundManager.SoundType.spin2, 1f);
        return true;
    }

    /// <summary>
    /// Ignored during game over or a spin. Otherwise it sets onPointer so Update aims, and raises
    /// the laser hum to the sound volume.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (gameOver)
        {
            return;
        }
        if (spinning)
        {
            return;
        }
        onPointer = true;
        if (laserAS != null)
        {
            laserAS.volume = SoundManager.SoundValue;
        }
        if (PromptBox.Instance != null)
        {
            PromptBox.Instance.DoOut();
        }
    }
    /// <summary>
    /// Clears the aim tips, then fires only when a shot is ready. onPointer and the hum are reset
    /// even when no shot is fired.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (spinning)
        {
            return;
        }
        if (!onPointer)
        {
            return;
        }
        Vector2 local = new Vector2((Input.mousePosition.x / Screen.width - 0.5f) * ViewRoot.GameResolution.x, (Input.mousePosition.y / Screen.height - 0.5f) * ViewRoot.GameResolution.y);
        if (shotReady)
        {
            Vector2 direct = local - (Vector2)Cannon.Instance.transform.localPosition;

            if (laserMode)
            {
                LaserTip.Instance.Set(Vector2.zero);
            }
            else
            {
                ArrowTip.Instance.Set(Vector2.zero);
            }
            // A shot needs the target more than 10 units above the cannon. Releasing level with it
            // or below fires nothing.
            if (direct.y > 10)
            {
                Cannon.Instance.Shot(direct);
            }
        }
        onPointer = false;
        if (laserAS != null)
        {
            laserAS.volume = 0;
        }
    }
    #endregion

    /// <summary>
    /// Progress is 100 minus the percentage of beads remaining, kept at its highest value. Example:
    /// totalBead 80 with 20 left gives 25, so p = 75. Normal levels get star 1 below 50, star 2
    /// from 50 up, and star 3 when the wheel is empty.
    /// </summary>
    public void CheckState()
    {
        BeadWheel.Instance.CheckState();
        int p = (int)(100f * BeadWheel.Instance.beads.Count / totalBead);
        p = Mathf.Clamp(100 - p, 0, 100);
        if (p > progress)
        {
            progress = p;
        }
        if (isInfinity)
        {
            if (BeadWheel.Instance.beads.Count > 0)
            {
                for (int i = 1; i < Mtest.Instance.Star.Length; i++)
                {
                    if (Mtest.Instance.Star[i] != null)
                    {
                        Destroy(Mtest.Instance.Star[i].gameObject);
                    }
                }
            }
            else
            {
                // Infinite round cleared: saves the extra star, spins the wheel out, then replaces
                // this controller with a fresh one for the next round.
                gameOver = true;
                selectLevel.numStar++;
                GameData.SaveInfinityRecord();
                BeadWheel.Instance.Enable = false;
                BeadWheel.Instance.rotateAnimation.angularVelocity *= 100;
                View<GameView>.Current.infinityStar.DoMove();
                BeadWheel.Instance.transform.DOScale(Vector3.zero, 0.7f).OnComplete(() =>
                {
                    // Negated first so the new controller's Awake re-enters infinite mode at the
                    // same index.
                    LevelID = -LevelID;
                    Destroy(Instance.gameObject);
                    var ctrl = PrefabManager.New("GameControl");
                    ctrl.transform.SetParent(View<GameView>.Current.transform, false);
                    ctrl.transform.SetSiblingIndex(1);
                    View<GameView>.Current.CloseLaserMode();
                });
            }
        }
        else
        {
            int s = 0;
            if (BeadWheel.Instance.beads.Count > 0)
            {
                if (progress < 50) { s = 1; } else { s = 2; }
            }
            else { s = 3; }
            BeadWheel.Instance.SetStar(s);
        }
        View<GameView>.Current.SetProgress(p);
        // Cannon beads whose colour no longer exists on the wheel drop out and are reloaded in the
        // same slot with a random present colour. This is skipped when existTypes is empty.
        if (BeadWheel.Instance.existTypes.Count > 0)
        {
            for (int i = 0; i < Cannon.Instance.beads.Count; i++)
            {
                if (!BeadWheel.Instance.existTypes.Contains(Cannon.Instance.beads[i].beadType))
                {
                    Cannon.Instance.beads[i].DropOut();
                    Cannon.Instance.Remove(i);
                    Cannon.Instance.Load(i, BeadWheel.Instance.RandomExistTypes);
                }
            }
        }
        // An empty cannon starts the punishment fill.
        if (Cannon.Instance.beads.Count < 1)
        {
            OnBeadExhaust();
        }
        //清理外墙空位
        List<Point> popKeys = new List<Point>();
        // Outer-wheel entries with no matching BeadWheel point are collected, removed, and then
        // redrawn once.
        foreach (var pair in AnotherBeadWheel.Instance.beads)
        {
            if (!BeadWheel.Instance.beads.ContainsKey(pair.Key))
            {
                popKeys.Add(pair.Value.point);
            }
        }
        if (popKeys.Count > 0)
        {
            foreach (var key in popKeys)
            {
                AnotherBeadWheel.Instance.RemoveBead(key);
            }
            AnotherCamera.Instance.Draw();
        }
    }

    public void AddScore(int s)
    {
        score += s;
    }

    /// <summary>
    /// LevelDatas is zero-based, so index LevelID is the next level and gets unlocked. Stars award
    /// only the improvement: stored 1 with StarCount 3 gives getStar 2 and a save. The cannon then
    /// slides down 500 units.
    /// </summary>
    public void OnGameSettlement()
    {
        gameOver = true;
        gameOverType = GameOverType.success;
        int getStar = 0;
        if (isInfinity)
        {
        }
        else
        {
            if (LevelID < GameData.LevelDatas.Count)
            {
                GameData.LevelDatas[LevelID].locked = false;
            }
            int gs = BeadWheel.Instance.StarCount;
            if (selectLevel.numStar < gs)
            {
                getStar = gs - selectLevel.numStar;
                selectLevel.numStar = gs;
                GameData.SaveLevelRecord();
            }
        }
        Mtest.Instance.SetSuccess();
        View<GameView>.Current.Settlement(getStar);
        Cannon.Instance.transform.DOLocalMoveY(Cannon.Instance.transform.localPosition.y - 500f, 0.8f);
    }

    /// <summary>
    /// Refreshes state before clearing isClear, so shooting resumes on an updated board. A score
    /// prompt appears when more than 12 beads were eliminated.
    /// </summary>
    public void OnClearEnd()
    {
        CheckState();
        isClear = false;
        if (BeadWheel.Instance.eliminateCount > 12)
        {
            var scorePrompt = PrefabManager.New("ScorePrompt");
        }
    }

    /// <summary>
    /// Stops a second fill from starting and blocks any fill after game over.
    /// </summary>
    public void OnBeadExhaust()
    {
        if (gameOver)
        {
            return;
        }

        if (beadFilling)
        {
            return;
        }
        StartCoroutine(BeadExhaust());
    }
    /// <summary>
    /// Launches numPunishmentBubbles typeless beads, one per frame, from 1000 units out. Each uses
    /// a distinct random angle from 2n evenly spaced angles across 0–180° and is aimed at the
    /// wheel. Example: n = 3 gives 0, 30, … 150, with three picked without repeats. Afterwards the
    /// cannon refills and beadFilling clears.
    /// </summary>
    IEnumerator BeadExhaust()
    {
        beadFilling = true;
        List<float> angles = new List<float>();
        int n = selectLevel.numPunishmentBubbles * 2;
        for (int i = 0; i < n; i++)
        {
            angles.Add(180f / n * i);
        }
        for (int i = 0; i < selectLevel.numPunishmentBubbles; i++)
        {
            var go = Bead.Create(Bead.BeadType.None);
            go.Layer = 11;
            go.transform.SetParent(transform, false);
            int index = UnityEngine.Random.Range(0, angles.Count);
            go.transform.localPosition = Quaternion.Euler(new Vector3(0, 0, angles[index])) * Vector3.right * 1000;
            go.rb2d.velocity = BeadWheel.Instance.transform.position - go.transform.position;
            angles.RemoveAt(index);
            yield return 1;
        }
        Cannon.Instance.FillDepot();
        Cannon.Instance.CheckState();
        beadFilling = false;
    }

    #region 碰撞
    public void OnWallCollider()
    {

    }

    /// <summary>
    /// Acts only on the first fatal collision. The skull grows eightfold, turns 270° in a random
    /// direction and fades, and the failure view opens after 2 s.
    /// </summary>
    public void OnSkullCollider(Bead b)
    {
        if (gameOver)
        {
            return;
        }
        gameOver = true;
        gameOverType = GameOverType.skull;
        var ske = PrefabManager.New("SkullEffect");
        ske.transform.SetParent(transform, false);
        ske.transform.position = b.transform.position;
        ske.transform.DOScale(Vector3.one*8, skullTime);
        // Random.Range(0, 2) yields 0 or 1, so the factor is -1 or +1.
        ske.transform.DORotateQuaternion(Quaternion.Euler(0, 0, 270 * (Random.Range(0, 2) * 2 - 1)), skullTime);
        var cg = ske.AddComponent<CanvasGroup>();
        cg.DOFade(0, skullTime);
        Destroy(ske, skullTime);

        DoGameOver();
        Timer.DelayToDo(this, () =>
        {
            View<GameFailedView>.GetInstance();
        }, 2);
        SoundManager.Play(SoundManager.SoundType.gong, 1f);
    }

    public void OnZombieCollider(Bead b)
    {
        b.beadType = Bead.BeadType.zombie;
        b.Refresh();
    }

    /// <summary>
    /// Ignored while spinning or already over. The spark sits at the bead's point (wheel position
    /// plus pos) with z -1, angled by quadrant. GameData.FailCount rises here, and DoRevive reads
    /// it.
    /// </summary>
    public void CollideGameOver(Bead b, Vector3 pos)
    {
        if (spinning)
        {
            return;
        }
        if (gameOver)
        {
            return;
        }

        gameOver = true;
        gameOverType = GameOverType.wall;

        var screenEffect = PrefabManager.New("ScreenEffect");
        screenEffect.transform.SetParent(ViewRoot.Main.transform, false);
        var line = PrefabManager.New("ImpactSpark");
        line.transform.SetParent(transform, false);
        line.transform.localPosition = BeadWheel.Instance.transform.localPosition + pos + new Vector3(0, 0, -1);
        if (pos.x > 0)
        {
            if (pos.y > 0)
            {
                line.transform.eulerAngles = new Vector3(0, 0, 110);
            }
            else
            {
                line.transform.eulerAngles = new Vector3(0, 0, 70);
            }
        }
        else
        {
            if (pos.y > 0)
            {
                line.transform.eulerAngles = new Vector3(0, 0, -110);
            }
            else
            {
                line.transform.eulerAngles = new Vector3(0, 0, -70);
            }
        }
        Destroy(line, 5);

        b.DoDanger();
        DoGameOver();
        Timer.DelayToDo(this, () =>
        {
            View<GameFailedView>.GetInstance();
        }, 2);
        SoundManager.Play(SoundManager.SoundType.gameover2, 1f);
        GameData.FailCount++;
    }
    #endregion

    #region 撞墙/鬼

    /// <summary>
    /// Disables the wheel, hides the aim tip and raises the level's stored high score when beaten.
    /// Nothing is saved here.
    /// </summary>
    public void DoGameOver()
    {
        BeadWheel.Instance.Enable = false;
        if (laserMode)
        {
            LaserTip.Instance.Set(Vector3.zero);
        }
        else
        {
            ArrowTip.Instance.Set(Vector3.zero);
        }
        if(score > selectLevel.highScore)
        {
            selectLevel.highScore = score;
        }
    }
    #endregion

    #region 激光
    /// <summary>
    /// Returns false if laser mode is already on. The looping hum source is created once at volume
    /// 0, and the pointer handlers raise and mute it, so it is heard only while pressing.
    /// </summary>
    public bool OpenLaserMode()
    {
        if (laserMode)
        {
            return false;
        }
        laserMode = true;
        View<GameView>.Current.OpenLaserMode();
        SoundManager.Play(SoundManager.SoundType.laser_activate1, 1f);
        if (laserAS == null)
        {
            laserAS = gameObject.AddComponent<AudioSource>();
            laserAS.clip = SoundManager.Sounds[SoundManager.SoundType.laser_hum2];
            laserAS.volume = 0;
            laserAS.loop = true;
            laserAS.Play();
        }
        return true;
    }

    public void CloseLaserMode()
    {
        laserMode = false;
        View<GameView>.Current.CloseLaserMode();
    }
    #endregion

    #region 复活
    /// <summary>
    /// When GameData.FailCount is 1 the revive is free. Otherwise an owned spin is used. Without
    /// one, a single ad revive is offered per controller. After that, a purchase grants a spin and
    /// uses it.
    /// </summary>
    public void DoRevive()
    {
        bool isSystemRevive = GameData.FailCount == 1;
        if (isSystemRevive)
        {
            ToRevive(true);
        }
        else
        {
            if (GameData.SpinCount > 0)
            {
                ToRevive();
            }
            else
            {
                bool isADRevive = adReviveCount < 1;
                if (isADRevive)
                {
                    CallBackInfo cb1 = new CallBackInfo();
                    cb1.Add(CallBackManager.ADResult.展示结束.ToString(), () =>
                    {
                        adReviveCount++;
                        ToRevive(true);
                    });
                    TJAD.IncentAD(cb1);
                }
                else
                {
                    CallBackInfo cb2 = new CallBackInfo();
                    cb2.Add(CallBackManager.PayResult.成功.ToString(), () =>
                    {
                        GameData.SpinCount++;
                        ToRevive();
                    });
                    TJSDK.Pay(300, cb2, "1个超级旋转");
                }
            }
        }
    }

    /// <summary>
    /// Re-enables the wheel and forces the cannon ready so DoSpin's shotReady check can pass. On
    /// success it spends a spin unless free, clears gameOver and closes the current view. If DoSpin
    /// refuses, it logs the blockers and reapplies DoGameOver.
    /// </summary>
    private void ToRevive(bool free = false)
    {
        BeadWheel.Instance.Enable = true;
        Cannon.Instance.ready = true;
        if (DoSpin())
        {
            if (!free)
            {
                GameData.SpinCount--;
            }
            gameOver = false;
            Cannon.Instance.ready = false;
            ViewRoot.Main.RemoveCurrentView();
            Cannon.Instance.CheckState();
            TJGA.Use("DJ_CJXF", 1, 1);
        }
        else
        {
            Debug.Log("!Cannon.Instance.ready = " + !Cannon.Instance.ready + "  beadFilling = " + beadFilling);
            DoGameOver();
        }
    }
    #endregion
}
