// Stand-in for Unity's UI and event system (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): texts,
// images, buttons and canvas groups that keep their state, and pointer events handed to an object as Unity's
// raycaster would.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public enum Type { Simple, Sliced }
        public Sprite sprite;
        public Type type;
    }

    public class Button : Component, IPointerClickHandler
    {
        public UnityEvent onClick { get; } = new UnityEvent();
        public bool interactable = true;
        public Image image => GetComponent<Image>();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable) onClick.Invoke();
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position, delta;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    public static class ExecuteEvents
    {
        /// <summary>
        /// Hands the event to target's handlers only when target is active and every ICanvasRaycastFilter on it
        /// takes the point; false when nothing took it.
        /// </summary>
        public static bool Execute<T>(GameObject target, PointerEventData eventData, Action<T, PointerEventData> functor)
        {
            if (!target || !target.activeInHierarchy) return false;
            foreach (var filter in target.GetComponents<ICanvasRaycastFilter>())
                if (!filter.IsRaycastLocationValid(eventData.position, Camera.main)) return false;
            var handlers = target.GetComponents<T>();
            foreach (var h in handlers) functor(h, eventData);
            return handlers.Length > 0;
        }
    }
}
