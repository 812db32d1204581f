using UnityEngine;

/// <summary>
/// Title page: the loading screen's decorative wheel lands in beadContent, and the button opens the
/// level map.
/// </summary>
public class StartView : View<StartView>
{
    public RectTransform beadContent;

    public void OpenMap()
    {
        ViewTransition.Cover(() => ViewRoot.Main.IntoView(View<SelectLevelView>.Info));
    }
}
