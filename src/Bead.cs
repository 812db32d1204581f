/*
 * Drives one bubble from spawn to removal, with two shared pieces of state: whether it has a
 * Rigidbody2D (InWheel) and whether its collider is enabled (Enable). Create spawns it and Start
 * turns random and icebox kinds into a concrete type from the level's probabilities. Shot launches
 * it on layer 9 with a smaller collider, and FixedUpdate then leaves a dotted trail. A bead in the
 * wheel handles collisions by dropping beads while spinning, or by reporting the shot to BeadWheel
 * or ending the game. InstallIn, DropOut and FadeOut each disable or remove physics so they run
 * only once per bead.
 */
using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;

public class Bead : MonoBehaviour
{
    static Bead Instance;

    /// <summary>
    /// Shared by every bead; InstallIn applies it to wheel beads, and ShotRadius derives the
    /// smaller flying radius from it.
    /// </summary>
    public static float CollisionRadius = 20.0f;

    public Rigidbody2D rb2d;

    public Bead.BeadType beadType;

    public Point point;

    public CanvasGroup canvasGroup;

    public Image beadImage;
    public Image iceImage;

    public float dangerRatio = 0.0f;

    public Collider2D c2d;

    public bool ice = false;

    /// <summary>
    /// Seconds the warning image has been active; it drives the pulse phase in FixedUpdate.
    /// </summary>
    float warningTime = 0.0f;

    public enum BeadType
    {
        None,

        bubble_1,
        bubble_2,
        bubble_3,
        bubble_4,
        bubble_5,
        bubble_6,

        rock,
        icebox,
        skull,

        bt10,
        bt11,

        random,

        bt13,
        zombie,

        All = 15,
    }

    int hitCount;
    public Vector2 lastVelocity;

    public Image warningImage;
    /// <summary>
    /// With the default 20 this gives 12, so a flying bead can pass closer to others than their
    /// wheel radius.
    /// </summary>
    public static float ShotRadius { get { return CollisionRadius * 0.6f; } }
    public bool Enable { get { return c2d.enabled; } set { c2d.enabled = value; } }

    public int Layer
    {
        get { return gameObject.layer; }
        // GetComponentsInChildren includes this object, so the bead and all of its children share
        // one physics layer.
        set
        {
            gameObject.layer = value;
            var children = gameObject.GetComponentsInChildren<Transform>();
            foreach (var trans in children)
            {
                trans.gameObject.layer = value;
            }
        }
    }

    public bool InWheel
    {
        // Beads lose their Rigidbody2D when they snap into the wheel, so a missing body marks a
        // bead held by the wheel.
        get
        {
            return rb2d == null;
        }
    }

    public void InstallIn()
    {
        // Disabled or already seated beads are skipped, so a second call cannot destroy the body
        // or start a second tween.
        if (!Enable || InWheel) return;

        Layer = 8;
        
        ((CircleCollider2D)c2d).radius = CollisionRadius;

        Destroy(rb2d);
        rb2d = null;

        // Distance to the target slot sets the elastic amplitude below, e.g. 40 units away gives
        // 40 / 20 = 2, so far snaps wobble more.
        var dis = (transform.localPosition - (Vector3)BeadWheel.Key2Pos(point.Key)).magnitude;

        transform.DOLocalMove(BeadWheel.Key2Pos(point.Key), 0.5f).SetEase(Ease.OutElastic, dis / 20.0f).OnComplete(
            () =>
            {
                // On arrival this sprite is hidden and AnotherBeadWheel takes over the slot with
                // the same type and ice flag.
                beadImage.gameObject.SetActive(false);
                AnotherBeadWheel.Instance.AddBead(point, beadType, ice);
            }
              );
    }

    public void DropOut()
    {
        if (!Enable) return;
        Enable = false;
        // An unfinished snap would still hand the bead to AnotherBeadWheel.
        transform.DOKill();
        // Reparenting with worldPositionStays keeps the bead where it is on screen when it leaves
        // the wheel content.
        transform.SetParent(GameControl.Instance.transform, true);

        // Wheel beads have no body, so one is added before physics can throw the bead.
        if (rb2d == null)
        {
            rb2d = gameObject.AddComponent<Rigidbody2D>();
        }

        rb2d.velocity = Vector3.zero;
        rb2d.gravityScale = 0;
        GameObject.Destroy(gameObject, 2.5f);
        // Quick 1.3x pop, then a two-second fade and shrink back to unit scale.
        transform.DOScale(transform.localScale * 1.3f, 0.1f).SetEase(Ease.InBack).OnComplete(
                () =>
                {
                    canvasGroup.DOFade(0, 2);
                    transform.DOScale(Vector3.one, 2);
                });

        var normal = (transform.position - BeadWheel.Instance.transform.position).normalized;

        rb2d.gravityScale = 1.5f;
        // Random impulse: sideways between -1.5 and 1.5, upward between 2.5 and 3.5, so popped
        // beads scatter before gravity pulls them down.
        rb2d.AddForce(new Vector2(UnityEngine.Random.Range(-1.5f, 1.5f), UnityEngine.Random.Range(2.5f, 3.5f)), ForceMode2D.Impulse);


        var effect = PrefabManager.New("BeadPop2");
        effect.transform.SetParent(GameControl.Instance.transform, false);
        // The pop effect is placed one unit along negative z from the bead.
        effect.transform.position = transform.position + Vector3.back;

        Destroy(gameObject, 5.0f);
    }

    public void FadeOut()
    {
        if (!Enable) return;
        Enable = false;
        transform.SetParent(GameControl.Instance.transform, true);

        transform.DOScale(Vector3.one * 5.0f, 5.0f);
        // Range(0, 2) yields 0 or 1, so the factor is -1 or 1 and the bead spins 270 degrees
        // either way.
        transform.DORotateQuaternion(Quaternion.Euler(0, 0, 270 * (UnityEngine.Random.Range(0, 2) * 2 - 1)), 5.0f);
        canvasGroup.DOFade(0, 5);

        Destroy(gameObject, 5.0f);
    }

    public Vector2 trulyPos
    {
        get
        {
            // Returns the slot position rotated by beadContent's current z angle, with no
            // translation or scale, so it follows the wheel's spin.
            return (Quaternion.Euler(new Vector3(0, 0, BeadWheel.Instance.beadContent.transform.eulerAngles.z))
                * BeadWheel.Key2Pos(point.Key));
        }
    }

    private void Awake()
    {
        // Create reads this static right after PrefabManager.New, so it depends on the new bead's
        // Awake having set it.
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {
        if (this.beadType == BeadType.random)
        {
            var rock = GameControl.Instance.selectLevel.rockProbability;
            var ice = GameControl.Instance.selectLevel.iceProbability;
            var skull = GameControl.Instance.selectLevel.skullProbability;
            var zombie = GameControl.Instance.selectLevel.zombieProbability;
            // Example: ice 0.1, rock 0.1, skull 0.05, zombie 0.05 gives sum 0.3, so 30% of random
            // beads become special. A second roll of 0.5 gives 0.15, which fails the ice bound of
            // 0.1 but passes the ice plus rock bound of 0.2, so the bead becomes rock.
            var sum = ice + rock + skull + zombie;
            if (UnityEngine.Random.value < sum)
            {
                sum *= UnityEngine.Random.value;

                if (sum < GameControl.Instance.selectLevel.iceProbability)
                {
                    beadType = BeadType.icebox;
                }
                else if (sum <
                    GameControl.Instance.selectLevel.iceProbability
                    + GameControl.Instance.selectLevel.rockProbability)
                {
                    beadType = BeadType.rock;
                }
                else if (sum <
                    GameControl.Instance.selectLevel.iceProbability
                    + GameControl.Instance.selectLevel.rockProbability
                    + GameControl.Instance.selectLevel.skullProbability)
                {
                    beadType = BeadType.skull;
                }
                else
                {
                    beadType = BeadType.zombie;
                }
            }
        }

        // An icebox is not drawn as its own kind: it becomes a random colour bead that carries the
        // ice flag.
        if (this.beadType == BeadType.icebox)
        {
            ice = true;
            beadType = BeadType.random;
        }

        if (this.beadType == BeadType.random)
        {
            var beadTypes = GameControl.Instance.selectLevel.typeList;
            // The colour comes from the level's typeList; an empty list would make Range(0, 0)
            // return 0 and the index would fail.
            beadType = beadTypes[UnityEngine.Random.Range(0, beadTypes.Count)];
        }

        Refresh();
    }

    public void Refresh()
    {
        // Colour bubbles load a sprite for the current theme, and rock, skull and zombie use fixed
        // sprites. Any other type keeps the prefab's sprite.
        switch (beadType)
        {
            case BeadType.bubble_1:
            case BeadType.bubble_2:
            case BeadType.bubble_3:
            case BeadType.bubble_4:
            case BeadType.bubble_5:
            case BeadType.bubble_6:
                switch (GameControl.themeType)
                {
                    case GameControl.ThemeType.day:
                        beadImage.sprite = SpriteManager.Load("hlddd/day/" + beadType.ToString() + ".png");
                        break;
                    case GameControl.ThemeType.night:
                        beadImage.sprite = SpriteManager.Load("hlddd/night/" + beadType.ToString() + ".png");
                        break;
                }
                break;

            case BeadType.rock:
            case BeadType.skull:
            case BeadType.zombie:
                beadImage.sprite = SpriteManager.Load("gfx/" + beadType.ToString() + ".png");
                break;
        }
    }

    void FixedUpdate()
    {
        if (warningImage.gameObject.activeSelf)
        {
            warningTime += Time.fixedDeltaTime;
            // Alpha is -50 + 150*dangerRatio + 50*sin(1.2πt), clamped to 0..255. At ratio 1 it
            // pulses between 50 and 150 about every 1.67 s; at ratio 0 it stays at 0, so the image
            // is invisible.
            warningImage.color = new Color32(255, 255, 255, (byte)Mathf.Clamp(-50 + 150 * dangerRatio + 50 * Mathf.Sin(3.1415926f * warningTime * 1.2f), 0, 255));
        }

        // Only a bead launched by Shot is on layer 9, and the trail stops once GameControl clears
        // isShot.
        if (Layer == 9 && GameControl.Instance.isShot)
        {
            CheckFlyWay(Time.fixedDeltaTime);
        }
    }

    float warningValue = 100;
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (InWheel)
        {
            var bead = collision.gameObject.GetComponent<Bead>();
            if (bead != null)
            {

                // While the wheel spins, any bead that touches a wheel bead is knocked off unless
                // it is on layer 10.
                if (GameControl.Instance.spinning)
                {
                    if (bead.Layer != 10)
                    {
                        bead.DropOut();
                    }
                }
                else
                {
                    if (bead.gameObject.layer == 10)
                    {
                        Cannon.Instance.StopMove();
                        // Contact point estimate: the midpoint of both beads relative to the wheel
                        // centre, rescaled to this bead's distance from the wheel.
                        var nmn = ((Vector2)(this.transform.position + bead.transform.position) / 2.0f - (Vector2)BeadWheel.Instance.transform.position);
                        GameControl.Instance.CollideGameOver(this, nmn.normalized * this.transform.localPosition.magnitude);
                    }
                    else
                    {
                        BeadWheel.Instance.OnBeadCollision(bead, this);
                    }

                    GameControl.Instance.isShot = false;
                    bead.ShotEnd();
                }
            }
        }

        else if (collision.gameObject.layer == 29)
        {
            lastVelocity = rb2d.velocity;

            if (++hitCount > 4)
            {
                DropOut();
                Cannon.Instance.Load(0, beadType);
                Cannon.Instance.CheckState();

                GameControl.Instance.isShot = false;
                this.ShotEnd();
            }
            SoundManager.Play(SoundManager.SoundType.thump2, 1);
        }
    }

    public void Shot(Vector2 dir)
    {
        Layer = 9;
        // Layer 9 enables trail drawing in FixedUpdate, and lastVelocity starts equal to the
        // launch velocity.
        lastVelocity = rb2d.velocity = dir;
        ((CircleCollider2D)c2d).radius = Bead.ShotRadius;

        // Resetting the last position keeps the first trail distance from being measured from a
        // stale point.
        flyLastPos = transform.position;
    }

    public void ShotEnd()
    {
    }

    //生成Bead
    public static Bead Create(BeadType bt = BeadType.None)
    {
        PrefabManager.New("Bead");

        if (bt != BeadType.None)
        {
            // Without an explicit type, a type still present on the wheel is picked, or else the
            // type of the cannon's first bead.
            Instance.beadType = bt;
        }
        else if (BeadWheel.Instance.existTypes.Count > 0)
        {
            Instance.beadType = BeadWheel.Instance.existTypes[UnityEngine.Random.Range(0, BeadWheel.Instance.existTypes.Count)];
        }
        else
        {
            Instance.beadType = Cannon.Instance.beads[0].beadType;
        }

        return Instance;
    }

    public void DoWarning()
    {
        warningImage.gameObject.SetActive(true);
    }

    public void EndWarning()
    {
        warningImage.gameObject.SetActive(false);
    }

    public void DoDanger()
    {
        warningImage.sprite = SpriteManager.Load("gfx/warning.png");
    }

    public void BreakIce()
    {
        // Ice breaks only once; after the flag clears, later calls return at once.
        if (!this.ice) return;

        ice = false;
        iceImage.gameObject.SetActive(true);
        // The overlay fades to transparent over 0.5 s and is then hidden.
        iceImage.DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).OnComplete(
             () =>
             {
                 iceImage.gameObject.SetActive(false);
             }
            );

        SoundManager.Play(SoundManager.SoundType.icebreaker2, 1);

        // The wheel's record of the slot and the camera image are updated along with this bead's
        // flag.
        AnotherBeadWheel.Instance.BreakIce(point);
        AnotherCamera.Instance.Draw();
    }

    float maxFlyDelta = 56.0f / ViewRoot.WorldScale;
    float flyDelta = 0;
    Vector2 flyLastPos;
    int dotCount;
    void CheckFlyWay(float dt)
    {
        if(Enable)
        {
            // Distance builds up across physics steps and the excess is kept after each dot, so
            // dots stay evenly spaced at maxFlyDelta whatever the frame rate.
            flyDelta += Vector2.Distance(transform.position, flyLastPos);
            flyLastPos = transform.position;
            if(flyDelta > maxFlyDelta)
            {
                flyDelta -= maxFlyDelta;

                var dot = PrefabManager.New("LevelPathDot");
                dot.transform.SetParent(GameControl.Instance.FlyPathContent, false);
                dot.transform.position = transform.position;
                dot.AddComponent<BeadFlyPath>().Fade();
                // The counter advances by 0 to 2 at random. Remainder 0 resets it and gives scale
                // 0.5; remainder 1 gives 0.8 and remainder 2 gives 1.1.
                dotCount += UnityEngine.Random.Range(0, 3);
                switch (dotCount % 3)
                {
                    default:
                        dotCount = 0;
                        dot.transform.localScale = Vector3.one * 0.5f;
                        break;
                    case 1:
                        dot.transform.localScale = Vector3.one * 0.8f;
                        break;
                    case 2:
                        dot.transform.localScale = Vector3.one * 1.1f;
                        break;
                    case 3:
                        dot.transform.localScale = Vector3.one * 1.4f;
                        break;
                    case 4:
                        dot.transform.localScale = Vector3.one * 1.7f;
                        break;
                }
            }
        }
    }
}
