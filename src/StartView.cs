using UnityEngine;

/// <summary>
/// Title page: the loading screen's decorative wheel lands in beadContent, and the button opens the
/// level map.
/// </summary>
public class StartView : View<StartView>
{
    public RectTransform beadContent;

    /// <summary>
    /// The loading screen's wheel, kept aside, inactive, while another page is open; each new start page
    /// takes it back.
    /// </summary>
    static Transform wheel;

    void Start()
    {
        if (wheel != null)
        {
            wheel.SetParent(beadContent, false);
            wheel.gameObject.SetActive(true);
        }
    }

    public void OpenMap()
    {
        ViewTransition.Cover(() =>
        {
            wheel = beadContent.GetChild(0);
            wheel.SetParent(ViewRoot.Main.transform, false);
            wheel.gameObject.SetActive(false);
            ViewRoot.Main.IntoView(View<SelectLevelView>.Info);
        });
    }
}
