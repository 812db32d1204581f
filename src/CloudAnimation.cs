using UnityEngine;

/// <summary>
/// Drifts each child cloud to the right and brings it back in on the left once it has left the screen.
/// </summary>
public class CloudAnimation : MonoBehaviour
{
    public float speed = 30f;

    void Update()
    {
        float edge = ViewRoot.GameResolution.x / 2;
        foreach (Transform cloud in transform)
        {
            float half = ((RectTransform)cloud).sizeDelta.x / 2;
            var p = cloud.localPosition;
            p.x += speed * Time.deltaTime;
            if (p.x - half > edge)
            {
                p.x = -edge - half;
            }
            cloud.localPosition = p;
        }
    }
}
