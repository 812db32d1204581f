// Stand-in for Unity's UI (Image, Text, Button, ScrollRect, CanvasGroup), its events (UnityEvent) and the
// EventSystems pointer interfaces. Nothing is drawn: Engine.Show prints what these hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Sprite overrideSprite;
        public Color color = Color.white;
        public float fillAmount = 1;
        public bool raycastTarget = true;
        /// <summary>Placeholder sprites carry no size, so the rect keeps the size it has.</summary>
        public void SetNativeSize() { }
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => clicked;
    }

    /// <summary>
    /// Vertical scrolling of content (its sizeDelta.y high) in a viewport this object's height: a drag moves the
    /// content, and each LateUpdate after the content moved sends onValueChanged with the normalized position
    /// (0 shows the content's bottom, 1 its top). As for a top-anchored content in Unity, content.localPosition
    /// is measured from the viewport's top edge (the content's parent sits there) to the content's bottom.
    /// </summary>
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler
    {
        public class ScrollRectEvent : Events.UnityEvent<Vector2> { }
        public RectTransform content;
        ScrollRectEvent changed = new ScrollRectEvent();
        public ScrollRectEvent onValueChanged => changed;
        float lastY = float.NaN;
        Vector2 lastPointer;

        float Viewport => ((RectTransform)transform).sizeDelta.y > 0 ? ((RectTransform)transform).sizeDelta.y : 1920;
        float Range => Mathf.Max(1, content.sizeDelta.y - Viewport);

        public float verticalNormalizedPosition
        {
            get => (-Viewport - content.localPosition.y) / Range;
            set => content.localPosition = new Vector3(content.localPosition.x, -Viewport - value * Range, content.localPosition.z);
        }

        public void OnBeginDrag(PointerEventData e) => lastPointer = e.position;
        public void OnDrag(PointerEventData e)
        {
            float dy = (e.position.y - lastPointer.y) / Engine.PixelsPerUnit / Mathf.Max(1e-6f, content.lossyScale.y);
            lastPointer = e.position;
            content.localPosition += new Vector3(0, dy, 0);
        }

        void LateUpdate()
        {
            if (content == null || content.localPosition.y == lastY) return;
            lastY = content.localPosition.y;
            onValueChanged.Invoke(new Vector2(0, verticalNormalizedPosition));
        }
    }
}

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        internal List<KeyValuePair<object, string>> persistent = new List<KeyValuePair<object, string>>();

        internal void AddPersistent(object target, string method) => persistent.Add(new KeyValuePair<object, string>(target, method));

        internal UnityEventBase CloneFor(Func<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.persistent = persistent.Select(p => new KeyValuePair<object, string>(map(p.Key), p.Value)).ToList();
            return copy;
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (var p in persistent.ToList())
            {
                if (p.Key is Object o && !o) continue;
                var m = p.Key.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .First(x => x.Name == p.Value && x.GetParameters().Length <= args.Length);
                try { m.Invoke(p.Key, m.GetParameters().Length == 0 ? null : args); }
                catch (TargetInvocationException ex) { Engine.LogException(ex.InnerException); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void Invoke() => InvokePersistent(new object[0]);
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg) => InvokePersistent(new object[] { arg });
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
