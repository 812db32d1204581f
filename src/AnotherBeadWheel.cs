/*
 * Keeps the beads of a secondary wheel in a dictionary keyed by Point.Key, and creates, places,
 * removes and un-ices them there. Each add or remove asks AnotherCamera to draw again. RandomLoad
 * fills whole rings with bubble_1 beads.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnotherBeadWheel : MonoBehaviour
{
    public static AnotherBeadWheel Instance = null;

    public Dictionary<string, AnotherBead> beads = new Dictionary<string, AnotherBead>();

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {   
    }

    /// <summary>
    /// Fills rings 2 through size. Ring i gets (±(2i-j), ±j) for j below i, then (2j-i, ±i) for j
    /// from 0 to i. For i = 2 that is (±4,0), (±3,±1), (-2,±2), (0,±2) and (2,±2), twelve beads.
    /// </summary>
    public void RandomLoad(int size)
    {   
        for(int i = 2; i < size + 1; i++)
        {
            for(int j = 0, s = i * 2; j < i; )
            {
                // The k and t counts drop to 1 when s or j is zero, so a point on an axis is added
                // once instead of twice with a flipped zero sign.
                for(int k = (s == 0 ? 1 : 2); k > 0 ; k --)
                {
                    for(int t = (j == 0 ? 1 : 2); t > 0 ; t --)
                    {
                        AddBead(s, j, Bead.BeadType.bubble_1);
                        j = -j;
                    }
                    j = Mathf.Abs(j);
                    s = -s;
                }
                s = Mathf.Abs(s);
                j ++;
                s --;
            }

            // i is negated inside this loop to reach the opposite row and flipped back before the
            // next pass, so the outer loop still sees it positive.
            for(int j = 0; j < i + 1; j ++, i = Mathf.Abs(i))
            {
                for(int k = (i == 0 ? 1 : 2); k > 0 ; k --)
                {
                    AddBead(j * 2 - Mathf.Abs(i), i, Bead.BeadType.bubble_1);
                    i = -i;
                }
            }
        }
    }

    public void Reset()
    {
        foreach(KeyValuePair<string, AnotherBead> kp in beads)
            GameObject.Destroy(kp.Value.gameObject);

        beads.Clear();
    }

    public AnotherBead AddBead(Point p, Bead.BeadType bt, bool ice = false)
    {
        AnotherBead ab = AnotherBead.Create(bt, ice);
        ab.transform.SetParent(transform, false);
        ab.point = p;
        ab.transform.localPosition = BeadWheel.Key2Pos(ab.point.Key);
        // Assigning by key means a second bead at the same point replaces the dictionary entry.
        beads[ab.point.Key] = ab;
        AnotherCamera.Instance.Draw();
        return ab;
    }

    public AnotherBead AddBead(int x, int y, Bead.BeadType bt, bool ice = false)
    {
        return AddBead(new Point(x, y), bt, ice);
    }

    public void RemoveBead(Point p)
    {
        if(beads.ContainsKey(p.Key))
        {
            GameObject.Destroy(beads[p.Key].gameObject);
            beads.Remove(p.Key);
            AnotherCamera.Instance.Draw();
        }
    }

    public void BreakIce(Point p)
    {
        if(beads.ContainsKey(p.Key))
            beads[p.Key].BreakIce();
    }
}
