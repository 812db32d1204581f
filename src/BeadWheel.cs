using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wheel of beads. Cells (x, y) with x + y even form a hexagonal grid; rings 0 and 1 are the core,
/// beads live on ring 2 and out, and a bead is held while a chain of neighbours links it to ring 2.
/// </summary>
public class BeadWheel : MonoBehaviour
{
    public static BeadWheel Instance;

    /// <summary>
    /// Beads by Point.Key.
    /// </summary>
    public Dictionary<string, Bead> beads = new Dictionary<string, Bead>();

    /// <summary>
    /// Bubble colours still on the wheel, refreshed by CheckState.
    /// </summary>
    public List<Bead.BeadType> existTypes = new List<Bead.BeadType>();

    /// <summary>
    /// The beads with a free neighbour cell (ring 2 or out), the ones GameControl checks against the walls.
    /// </summary>
    public List<Bead> dangerBeads = new List<Bead>();

    public int eliminateCount;
    /// <summary>
    /// Stars reached this round; the first sits in the core from the start.
    /// </summary>
    public int StarCount = 1;

    public RotateAnimation rotateAnimation;
    public Transform beadContent;
    public Transform starContent;

    /// <summary>
    /// Angular velocity gained per unit of the impact's cross product (hit offset x shot velocity).
    /// </summary>
    public float impactSpin = 1.5f;
    public int scorePerBead = 10;

    bool enable = true;
    bool collision = true;

    static readonly int[,] Neighbours = { { 2, 0 }, { -2, 0 }, { 1, 1 }, { -1, 1 }, { 1, -1 }, { -1, -1 } };

    void Awake()
    {
        Instance = this;
    }

    public bool Enable
    {
        get { return enable; }
        set { enable = value; RefreshColliders(); }
    }

    public bool Collision
    {
        get { return collision; }
        set { collision = value; RefreshColliders(); }
    }

    void RefreshColliders()
    {
        foreach (var b in beads.Values)
        {
            b.c2d.enabled = enable && collision;
        }
    }

    public static Vector2 Key2Pos(string key)
    {
        var p = new Point(key);
        return new Vector2(p.X * Bead.CollisionRadius, p.Y * Bead.CollisionRadius * Mathf.Sqrt(3));
    }

    static IEnumerable<Point> Around(Point p)
    {
        for (int i = 0; i < 6; i++)
        {
            yield return new Point(p.X + Neighbours[i, 0], p.Y + Neighbours[i, 1]);
        }
    }

    public Bead.BeadType RandomExistTypes
    {
        get
        {
            var types = existTypes.Count > 0 ? existTypes : GameControl.Instance.selectLevel.typeList;
            return types[Random.Range(0, types.Count)];
        }
    }

    public Bead AddBead(Point point, Bead.BeadType type)
    {
        var b = Bead.Create(type);
        b.transform.SetParent(beadContent, false);
        b.transform.localPosition = Key2Pos(point.Key);
        b.point = point;
        beads[point.Key] = b;
        b.InstallIn();
        return b;
    }

    /// <summary>
    /// Fills every cell of rings 2 to rings with a bead of random type.
    /// </summary>
    public void RandomLoad(int rings)
    {
        for (int y = -rings; y <= rings; y++)
        {
            for (int x = -2 * rings; x <= 2 * rings; x++)
            {
                var p = new Point(x, y);
                if ((x + y) % 2 == 0 && p.Layer >= 2 && p.Layer <= rings)
                {
                    AddBead(p, Bead.BeadType.random);
                }
            }
        }
    }

    public void RemoveBead(Bead b)
    {
        Bead found;
        if (beads.TryGetValue(b.point.Key, out found) && found == b)
        {
            beads.Remove(b.point.Key);
        }
    }

    /// <summary>
    /// A shot (or punishment bead) touched the wheel bead hit.
    /// </summary>
    public void OnBeadCollision(Bead shot, Bead hit)
    {
        if (shot.InWheel)
        {
            return;
        }
        if (shot.Layer == 9 && hit.beadType == Bead.BeadType.skull)
        {
            GameControl.Instance.OnSkullCollider(hit);
            shot.FadeOut();
            return;
        }

        // The free cell next to hit that is nearest to where the shot is now.
        Vector2 local = beadContent.InverseTransformPoint(shot.transform.position);
        Point cell = hit.point;
        float best = float.MaxValue;
        foreach (var p in Around(hit.point))
        {
            float d = (Key2Pos(p.Key) - local).sqrMagnitude;
            if (p.Layer >= 2 && !beads.ContainsKey(p.Key) && d < best)
            {
                best = d;
                cell = p;
            }
        }
        if (best == float.MaxValue)
        {
            shot.DropOut();
            GameControl.Instance.CheckState();
            return;
        }

        Vector2 velocity = shot.rb2d != null ? shot.rb2d.velocity : shot.lastVelocity;
        Vector2 offset = hit.transform.position - transform.position;
        rotateAnimation.angularVelocity += impactSpin * (offset.x * velocity.y - offset.y * velocity.x);
        rotateAnimation.angularDrag = GameControl.Instance.selectLevel.lowFriction ? 0.2f : 0.7f;

        shot.point = cell;
        shot.transform.SetParent(beadContent, true);
        beads[cell.Key] = shot;
        // A clear still under way may have left this cell's drawn bead in place.
        AnotherBeadWheel.Instance.RemoveBead(cell);
        shot.InstallIn();

        var group = SameColour(shot);
        if (group.Count >= 3)
        {
            Eliminate(group);
        }
        else
        {
            foreach (var p in Around(shot.point))
            {
                Bead n;
                if (beads.TryGetValue(p.Key, out n) && n.beadType == Bead.BeadType.zombie)
                {
                    GameControl.Instance.OnZombieCollider(shot);
                    break;
                }
            }
            GameControl.Instance.CheckState();
        }
    }

    static bool IsBubble(Bead b)
    {
        return b.beadType >= Bead.BeadType.bubble_1 && b.beadType <= Bead.BeadType.bubble_6;
    }

    /// <summary>
    /// The beads of start's colour linked to it through neighbours of that colour; iced beads do not
    /// match.
    /// </summary>
    List<Bead> SameColour(Bead start)
    {
        var group = new List<Bead>();
        if (!IsBubble(start) || start.ice)
        {
            return group;
        }
        var open = new Queue<Bead>();
        open.Enqueue(start);
        group.Add(start);
        while (open.Count > 0)
        {
            foreach (var p in Around(open.Dequeue().point))
            {
                Bead n;
                if (beads.TryGetValue(p.Key, out n) && !group.Contains(n) && n.beadType == start.beadType && !n.ice)
                {
                    group.Add(n);
                    open.Enqueue(n);
                }
            }
        }
        return group;
    }

    void Eliminate(List<Bead> group)
    {
        GameControl.Instance.isClear = true;
        int flying = group.Count;
        foreach (var b in group)
        {
            RemoveBead(b);
        }
        foreach (var b in group)
        {
            foreach (var p in Around(b.point))
            {
                Bead n;
                if (beads.TryGetValue(p.Key, out n) && n.ice)
                {
                    n.BreakIce();
                    GlassPiece.Create(n.transform.position);
                }
            }
            var star = PrefabManager.New("ScoreStar").GetComponent<ScoreStar>();
            star.transform.SetParent(GameControl.Instance.transform, false);
            star.transform.position = b.transform.position;
            star.Shot(Random.insideUnitCircle * 3f, () =>
            {
                GameControl.Instance.AddScore(scorePerBead);
                Destroy(star.gameObject);
                if (--flying == 0)
                {
                    GameControl.Instance.OnClearEnd();
                }
            });
            b.DropOut();
        }
        eliminateCount = group.Count + DropUnheld();
    }

    /// <summary>
    /// Drops every bead that no chain of neighbours links to ring 2; returns how many fell.
    /// </summary>
    int DropUnheld()
    {
        var held = new HashSet<string>();
        var open = new Queue<Point>();
        foreach (var b in beads.Values)
        {
            if (b.point.Layer == 2)
            {
                held.Add(b.point.Key);
                open.Enqueue(b.point);
            }
        }
        while (open.Count > 0)
        {
            foreach (var p in Around(open.Dequeue()))
            {
                if (beads.ContainsKey(p.Key) && held.Add(p.Key))
                {
                    open.Enqueue(p);
                }
            }
        }
        var falling = new List<Bead>();
        foreach (var b in beads.Values)
        {
            if (!held.Contains(b.point.Key))
            {
                falling.Add(b);
            }
        }
        foreach (var b in falling)
        {
            RemoveBead(b);
            b.DropOut();
        }
        return falling.Count;
    }

    public void CheckState()
    {
        existTypes.Clear();
        foreach (var b in beads.Values)
        {
            if (IsBubble(b) && !existTypes.Contains(b.beadType))
            {
                existTypes.Add(b.beadType);
            }
        }
        dangerBeads.Clear();
        foreach (var b in beads.Values)
        {
            bool free = false;
            foreach (var p in Around(b.point))
            {
                free |= p.Layer >= 2 && !beads.ContainsKey(p.Key);
            }
            if (free)
            {
                dangerBeads.Add(b);
                b.DoWarning();
            }
            else
            {
                b.EndWarning();
            }
        }
    }

    /// <summary>
    /// Flies in the stars from StarCount up to s; an empty wheel then ends the round in success.
    /// </summary>
    public void SetStar(int s)
    {
        for (int i = StarCount; i < s; i++)
        {
            Mtest.Instance.MoveStar(i);
        }
        StarCount = Mathf.Max(StarCount, s);
        if (beads.Count == 0 && !GameControl.Instance.gameOver)
        {
            GameControl.Instance.OnGameSettlement();
        }
    }
}
