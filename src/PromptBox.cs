/*
 * Shows a short-lived speech bubble with text, a name and an optional icon on the left or right
 * side, keeping at most one box alive through the static Instance. Create destroys any existing
 * box, spawns a new one from the "PromptBox" prefab, fills it through Set and places it just above
 * the given point in the current view. The box scales in on Start, counts down lifeTime in
 * FixedUpdate and then shrinks and destroys itself through DoOut.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PromptBox : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so each newly spawned box replaces the previous reference; Create depends
    /// on this to reach the new box.
    /// </summary>
    public static PromptBox Instance;

    public GameObject leftBox;
    public GameObject rightBox;
    public Image leftIcon;
    public Image rightIcon;
    public Text leftText;
    public Text rightText;
    public Text leftNameText;
    public Text rightNameText;

    /// <summary>
    /// Seconds the box stays before DoOut runs; FixedUpdate subtracts the fixed step from it.
    /// </summary>
    private float lifeTime = 3f;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic);
    }

    public void DoOut()
    {
        // Disabling the component both marks the exit as started and stops FixedUpdate, so
        // repeated calls start only one shrink tween and one Destroy.
        if (!enabled)
        {
            return;
        }
        enabled = false;
        transform.DOScale(Vector3.zero, 0.3f).OnComplete(delegate
        {
            Destroy(gameObject);
        });
    }

    void FixedUpdate ()
    {
        lifeTime -= Time.fixedDeltaTime;

        if (lifeTime < 0f)
        {
            DoOut();
        }
	}

    /// <summary>
    /// dir 1 fills the left box and 2 the right; any other value leaves the prefab unchanged. A
    /// null icon keeps the sprite already on the Image.
    /// </summary>
    void Set(string text, string name, string icon, int dir)
    {
        switch (dir)
        {
            case 1://左
                leftBox.SetActive(true);
                rightBox.SetActive(false);

                leftText.text = text;
                leftNameText.text = name;
                if (icon != null)
                {
                    leftIcon.sprite = SpriteManager.Load(icon);
                }
                break;
            case 2://右
                leftBox.SetActive(false);
                rightBox.SetActive(true);

                rightText.text = text;
                rightNameText.text = name;
                if (icon != null)
                {
                    rightIcon.sprite = SpriteManager.Load(icon);
                }
                break;
        }
    }

    public static void Create(Vector2 pos,string text, string name = null, string icon = null,int dir = 0)
    {
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
        }

        if (dir == 0)
        {
            // The int overload of Random.Range excludes the upper bound, so this yields 1 or 2, a
            // random side.
            dir = UnityEngine.Random.Range(1, 3);
        }

        PrefabManager.New("PromptBox");
        // Instance now refers to the box just spawned, because its Awake ran during
        // PrefabManager.New.
        Instance.Set(text, name, icon, dir);
        Instance.transform.SetParent(ViewRoot.Main.CurrentView.transform, false);
        // The 20-unit upward offset is divided by WorldScale to convert it to world units, e.g.
        // with WorldScale 100 the box sits 0.2 units above pos.
        Instance.transform.position = pos + 20f * Vector2.up / ViewRoot.WorldScale;
    }

}
