/*
 * Shows one bead on a secondary wheel. Create instantiates the prefab, whose Awake points the
 * static Instance at the new copy. Create then sets that copy's type and ice flag before Start
 * runs, so Refresh sees the values Create set when it picks the sprite and shows or hides the ice
 * overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnotherBead : MonoBehaviour
{
    /// <summary>
    /// Holds the most recently awoken bead, which Create reads right after instantiating.
    /// </summary>
    private static AnotherBead Instance = null;

    public Image beadImage;
    public Image iceImage;

    public Bead.BeadType beadType;
    public Point point;
    public bool ice;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Refresh();
    }

    private void Refresh()
    {
        // Bubble types take a theme folder, so bubble_3 at night loads "hlddd/night/bubble_3.png".
        // Rock, skull and zombie load from gfx, and any other type keeps the prefab's sprite.
        switch(beadType)
        {
            case Bead.BeadType.bubble_1:
            case Bead.BeadType.bubble_2:
            case Bead.BeadType.bubble_3:
            case Bead.BeadType.bubble_4:
            case Bead.BeadType.bubble_5:
            case Bead.BeadType.bubble_6:
                switch(GameControl.themeType)
                {
                    case GameControl.ThemeType.day:
                        beadImage.sprite = SpriteManager.Load("hlddd/day/" + beadType.ToString() + ".png");
                        break;
                    case GameControl.ThemeType.night:
                        beadImage.sprite = SpriteManager.Load("hlddd/night/" + beadType.ToString() + ".png");
                        break;
                }
                break;
            case Bead.BeadType.rock:
            case Bead.BeadType.skull:
            case Bead.BeadType.zombie:
                beadImage.sprite = SpriteManager.Load("gfx/" + beadType.ToString() + ".png");
                break;
        }

        iceImage.gameObject.SetActive(ice);
    }

    public void BreakIce()
    {
        ice = false;
        iceImage.gameObject.SetActive(ice);
    }

    public static AnotherBead Create(Bead.BeadType bt, bool ice = false)
    {
        PrefabManager.New("AnotherBead");
        Instance.beadType = bt;
        Instance.ice = ice;
        return Instance;
    }
}
