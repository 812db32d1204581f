/*
 * Pans the Content rectangle by dragging, on either or both axes. The drag handlers record only
 * pointer positions; FixedUpdate eases a smoothed pointer toward the latest one and moves Content
 * by the smoothed offset, converted from screen pixels to game-resolution units.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollMap : MonoBehaviour,IDragHandler,IBeginDragHandler,IEndDragHandler
{
    public bool horizontal = true;
    public bool vertical = true;

    public RectTransform Content;

    Vector3 zeroPos;
    Vector2 startPos;
    Vector2 endPos;
    Vector2 currentPos;

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Content's position at drag start; the offset from FixedUpdate is always added to this.
        zeroPos = Content.transform.localPosition;
        startPos = Input.mousePosition;
        currentPos = endPos = startPos;
    }
    public void OnDrag(PointerEventData eventData)
    {
        endPos = Input.mousePosition;

    }
    public void OnEndDrag(PointerEventData eventData)
    {
        endPos = Input.mousePosition;

    }

    void FixedUpdate()
    {
        // Covers 30% of the remaining gap each fixed step, so Content keeps gliding briefly after
        // the pointer stops.
        currentPos = Vector2.Lerp(currentPos, endPos, 0.3f);
        Vector2 dv = currentPos - startPos;
        // Pixels are scaled to game units, e.g. a 540 px drag on a 1080 px wide screen with
        // GameResolution.x 720 moves Content 360 units.
        Vector2 pos = new Vector2((float)dv.x / Screen.width * (float)ViewRoot.GameResolution.x, dv.y / Screen.height * (float)ViewRoot.GameResolution.y);

        if (!horizontal)
        {
            // A disabled axis keeps Content's current offset, so it is not moved on that axis.
            pos.x = Content.transform.localPosition.x - zeroPos.x;
        }

        if (!vertical)
        {
            pos.y = Content.transform.localPosition.y - zeroPos.y;
        }

        Content.transform.localPosition = zeroPos + (Vector3)pos;
    }


}
