using System.Collections.Generic;
using DG.Tweening;
using Shadow.Hourglass;
using UnityEngine;

/// <summary>
/// The cannon at the bottom: beads[0] is fired, beads[1] waits beside it, and a depot of beads refills
/// the two slots.
/// </summary>
public class Cannon : MonoBehaviour
{
    public static Cannon Instance;

    public List<Bead> beads = new List<Bead>();
    public bool ready;

    /// <summary>
    /// Shot speed in world units per second.
    /// </summary>
    public float shotSpeed = 25f;
    public Vector2[] slots = { new Vector2(0, 0), new Vector2(-110, -30) };
    public float moveTime = 0.2f;

    int depot;

    void Awake()
    {
        Instance = this;
    }

    public void Init(LevelData level)
    {
        depot = level.punishmentUpperLimit;
        CheckState();
    }

    public void FillDepot()
    {
        depot = GameControl.Instance.selectLevel.punishmentUpperLimit;
    }

    /// <summary>
    /// Refills the empty slots from the depot and moves the beads into place; ready returns once they
    /// are there.
    /// </summary>
    public void CheckState()
    {
        while (beads.Count < slots.Length && depot > 0)
        {
            depot--;
            Load(beads.Count, BeadWheel.Instance.RandomExistTypes);
        }
        for (int i = 0; i < beads.Count; i++)
        {
            beads[i].transform.DOKill();
            beads[i].transform.DOLocalMove(slots[i], moveTime);
        }
        if (beads.Count > 0)
        {
            Timer.DelayToDo(this, () =>
            {
                ready = true;
            }, moveTime);
        }
    }

    public void Shot(Vector2 direction)
    {
        if (!ready || beads.Count == 0)
        {
            return;
        }
        var b = beads[0];
        beads.RemoveAt(0);
        b.transform.DOKill();
        b.transform.SetParent(GameControl.Instance.transform, true);
        b.Shot(direction.normalized * shotSpeed);
        GameControl.Instance.isShot = true;
        ready = false;
        CheckState();
    }

    /// <summary>
    /// Puts a new bead of that type into slot i; a bead pushed past the last slot goes back to the
    /// depot.
    /// </summary>
    public void Load(int i, Bead.BeadType type)
    {
        var b = Bead.Create(type);
        b.Layer = 10;
        b.transform.SetParent(transform, false);
        b.transform.localPosition = slots[Mathf.Min(i, slots.Length - 1)];
        beads.Insert(i, b);
        if (beads.Count > slots.Length)
        {
            Destroy(beads[slots.Length].gameObject);
            beads.RemoveAt(slots.Length);
            depot++;
        }
    }

    public void Remove(int i)
    {
        beads.RemoveAt(i);
    }

    public void StopMove()
    {
        transform.DOKill();
        foreach (var b in beads)
        {
            b.transform.DOKill();
        }
    }
}
