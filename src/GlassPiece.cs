/*
 * One-shot glass-shatter effect. For each piece template it spawns 9 to 11 physics copies at the
 * centre, each flung with a random velocity biased upward. It then hides the template, fades the
 * whole group over 5 s and destroys itself once the fade ends.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class GlassPiece : MonoBehaviour {

    public static GlassPiece Instance;

    public CanvasGroup canvasGroup;

    public GameObject[] types;

    void Awake()
    {
        Instance = this;
    }

    IEnumerator Start()
    {
        canvasGroup.DOFade(0, 5);
        foreach (var type in types)
        {
            // Random.Range with ints excludes 12, so the count is 9, 10 or 11.
            int num = Random.Range(9, 12);
            for (int i = num; i > 0; --i)
            {
                GameObject one = Instantiate(type);
                one.transform.SetParent(transform, false);
                one.transform.localPosition = Vector3.zero;
                Rigidbody2D byRig = one.GetComponent<Rigidbody2D>();
                // The random vector has a length of at most 2.1; adding 0.8 upward makes most
                // pieces rise before they fall.
                byRig.velocity = Random.insideUnitCircle * 2.1f + (Vector2.up * 0.8f);
            }
            type.SetActive(false);
        }

        yield return new WaitForSeconds(5);
        Destroy(gameObject);
    }

    public static void Create(Vector2 pos)
    {
        // Depends on the new object's Awake having already set Instance, which is then placed
        // under the game controller.
        var go = PrefabManager.New("GlassPiece");
        Instance.transform.SetParent(GameControl.Instance.transform, false);
        Instance.transform.position = pos;
    }
}
